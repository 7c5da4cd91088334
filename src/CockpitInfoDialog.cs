/*
 * Shows a menu of info buttons, one per INFO value. A button's visibility comes from system flags
 * and tutorial progress, and its enabled state comes from the dialog param. Each click handler
 * puts work on _taskQ: usually a wait-dialog task, sometimes a network call whose success callback
 * queues or opens the next step. Update advances that queue every frame and onEnd ends it, so
 * queued work only moves while this component updates. Most handlers pass _taskQ.isEmpty as the
 * condition to clickDecideButtonProc.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CockpitInfoDialog : AbstractDialog<CockpitInfoDialogParam>
{
	/// <summary>
	/// Each value's integer is used as an index into _buttons, so this order must match the
	/// serialized button array.
	/// </summary>
	public enum INFO
	{
		RANKING,
		DUNGEON,
		PRIZE,
		HELP,
		GIFT_CODE,
		INVITATION_CODE,
		OPTION,
		STONE_BREAKDOWN,
		TERMS_OF_USE,
		CONTACT_US,
		RIGHT_NOTATION,
		REGISTER_BRIDGE
	}

	/// <summary>
	/// Indexed by INFO value; initDialog asserts that its length equals the enum count.
	/// </summary>
	[SerializeField]
	private UIButtonCustom[] _buttons;

	/// <summary>
	/// Its height is reduced in initDialog when buttons are hidden.
	/// </summary>
	[SerializeField]
	private UIWidget _scrollAreaSize;

	[SerializeField]
	private UIGrid _grid;

	[SerializeField]
	private CurrencyDialog _currencyDisp;

	private static readonly string URL_TERMS;

	private static readonly string URL_RIGHTS;

	/// <summary>
	/// Entries hidden while systemData.inReview is set; all three masks are built in the static
	/// constructor.
	/// </summary>
	private static readonly EnumBit32<INFO> HIDE_IN_REVIEWS;

	private static readonly EnumBit32<INFO> HIDE_DISABLE_INVITE;

	private static readonly EnumBit32<INFO> HIDE_DISABLE_SERIAL_CODE;

	/// <summary>
	/// Holds the flow started by a click; Update executes it and onEnd ends it.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue();

	public void onClickRanking()
	{
		UIInteractionUtils.clickDecideButtonProc(() => _taskQ.isEmpty, delegate
		{
			DataManager instance = SingletonBase<DataManager>.getInstance();
			_taskQ.add(new GameMainWaitDialogTask(new RankingDialogParam(instance.player.getMine(), instance.ranking.getCurrentSeason())));
		});
	}

	public void onClickDungeonInfo()
	{
		UIInteractionUtils.clickDecideButtonProc(() => _taskQ.isEmpty, delegate
		{
			_taskQ.add(new GameMainWaitDialogTask(new DungeonInformationDialogParam(SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter())));
		});
	}

	public void onClickStatus()
	{
		UIInteractionUtils.clickDecideButtonProc(() => false, null);
	}

	public void onClickFriend()
	{
		UIInteractionUtils.clickDecideButtonProc(() => false, null);
	}

	public void onClickPrize()
	{
		UIInteractionUtils.clickDecideButtonProc(() => _taskQ.isEmpty, delegate
		{
			_taskQ.add(new GameMainWaitDialogTask(new PrizeDialogParam(SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter())));
		});
	}

	public void onClickHelp()
	{
		UIInteractionUtils.clickDecideButtonProc(() => _taskQ.isEmpty, delegate
		{
			_taskQ.add(new GameMainWaitDialogTask(new HelpDialogParam()));
		});
	}

	public void onClickNotice()
	{
		UIInteractionUtils.clickDecideButtonProc(() => _taskQ.isEmpty, delegate
		{
			_taskQ.add(new GameMainWaitDialogTask(new NoticeListDialogParam()));
		});
	}

	public void onClickGiftCode()
	{
		UIInteractionUtils.clickDecideButtonProc(() => _taskQ.isEmpty, delegate
		{
			dispInputSerialCode();
		});
	}

	public void onClickInvitationCode()
	{
		// Here the condition delegate itself checks the queue, queues the dialog and returns
		// whether it did, and no action delegate is given.
		UIInteractionUtils.clickDecideButtonProc(() => dispAccountInviteCodeDialog(), null);
	}

	public void onClickOption()
	{
		UIInteractionUtils.clickDecideButtonProc(() => _taskQ.isEmpty, delegate
		{
			_taskQ.add(new GameMainWaitDialogTask(new ConfigDialogParam()));
		});
	}

	public void onClickStoneBreakdown()
	{
		UIInteractionUtils.clickDecideButtonProc(() => _taskQ.isEmpty, delegate
		{
			// The breakdown dialog is queued only from the success callback, once the deposit
			// detail is available in the auth data.
			NetworkApiAuthGetDepositDetail networkApiAuthGetDepositDetail = new NetworkApiAuthGetDepositDetail();
			networkApiAuthGetDepositDetail.successConnectCallback = delegate
			{
				BillingStoneConfirmDialogParam billingStoneConfirmDialogParam = new BillingStoneConfirmDialogParam(SingletonBase<DataManager>.getInstance().auth.get().depositDetail);
				_taskQ.add(new GameMainWaitDialogTask(billingStoneConfirmDialogParam));
			};
			_taskQ.add(new NetworkApiTask(networkApiAuthGetDepositDetail));
		});
	}

	public void onClickTermsOfUse()
	{
		UIInteractionUtils.clickDecideButtonProc(() => _taskQ.isEmpty, delegate
		{
			CommonDialogWebViewParam dialogParam = new CommonDialogWebViewParam(URL_TERMS, false, false, false);
			_taskQ.add(new GameMainWaitDialogTask(dialogParam));
		});
	}

	public void onClickContactUs()
	{
		UIInteractionUtils.clickDecideButtonProc(() => _taskQ.isEmpty, delegate
		{
			NetworkApiAuthGetSupportParam networkApiAuthGetSupportParam = new NetworkApiAuthGetSupportParam();
			networkApiAuthGetSupportParam.successConnectCallback = delegate
			{
				// supportParam is read only after the request succeeds, and its url is opened with
				// Application.OpenURL instead of a web view dialog.
				Auth.SupportParam supportParam = SingletonBase<DataManager>.getInstance().auth.get().supportParam;
				UnityEngine.Application.OpenURL(supportParam.url);
			};
			_taskQ.add(new NetworkApiTask(networkApiAuthGetSupportParam));
		});
	}

	public void onClickRightNotation()
	{
		UIInteractionUtils.clickDecideButtonProc(() => _taskQ.isEmpty, delegate
		{
			CommonDialogWebViewParam dialogParam = new CommonDialogWebViewParam(URL_RIGHTS, false, false, false);
			_taskQ.add(new GameMainWaitDialogTask(dialogParam));
		});
	}

	public void onClickRegisterBridge()
	{
		UIInteractionUtils.clickDecideButtonProc(() => _taskQ.isEmpty, delegate
		{
			// A separate queue, so that steps appended from the success callback run in order
			// behind the network task, all inside one entry of _taskQ.
			TaskQueue getRegisterUrlTaskQ = new TaskQueue();
			getRegisterUrlTaskQ.add(new Task(delegate
			{
				NetworkApiAuthGetRegisterUrl networkApiAuthGetRegisterUrl = new NetworkApiAuthGetRegisterUrl();
				networkApiAuthGetRegisterUrl.successConnectCallback = delegate
				{
					DataManager dm = SingletonBase<DataManager>.getInstance();
					// Set by the pullUuid callback; the task's status delegate returns CONTINUE
					// until then, so the URL step below waits for the uuid.
					bool isEnd = false;
					getRegisterUrlTaskQ.add(new Task(delegate
					{
						dm.pullUuid(delegate
						{
							isEnd = true;
						});
					}, () => isEnd ? TaskSystem.RESULT.END : TaskSystem.RESULT.CONTINUE));
					getRegisterUrlTaskQ.add(new Task(delegate
					{
						Auth auth = dm.auth.get();
						Uuid uuid = dm.uuid.uuid;
						// The web-view param is used here to attach the UUID and type query
						// parameters to registerUrl; the result is then opened with
						// Application.OpenURL.
						CommonDialogWebViewParam commonDialogWebViewParam = new CommonDialogWebViewParam(auth.registerUrl, false, true, true);
						commonDialogWebViewParam.addGetParam("UUID", uuid.guid);
						commonDialogWebViewParam.addGetParam("type", Device.CUR_TYPE_STR);
						UnityEngine.Application.OpenURL(commonDialogWebViewParam.url);
						// The guid is cleared once it has been placed in the URL.
						uuid.clearGuid();
					}));
				};
				getRegisterUrlTaskQ.add(new NetworkApiTask(networkApiAuthGetRegisterUrl));
			}));
			_taskQ.add(getRegisterUrlTaskQ);
		});
	}

	protected override IEnumerator initDialog()
	{
		Sys.assert(_buttons != null, "buttonRanking is null.");
		// Guards the indexing by (int)info in the loop below.
		Sys.assert(_buttons.Length == EnumExtension.Length<INFO>(), "length error");
		Sys.assert(_scrollAreaSize != null, "scrollAreaSize is null.");
		Sys.assert(_grid != null, "grid is null.");
		TutorialManager tMgr = SingletonBase<TutorialManager>.getInstance();
		SystemData systemData = SingletonBase<DataManager>.getInstance().system.getData();
		int hideCount = 0;
		foreach (INFO info in EnumExtension.Values<INFO>())
		{
			int infoNum = (int)info;
			UIButtonCustom button = _buttons[infoNum];
			Sys.assert(button != null, "button" + infoNum + " " + info + " is null.");
			// A button hidden here still reaches the branches below; only the REGISTER_BRIDGE
			// branch checks activeSelf, so that branch does not count a button twice.
			bool isEnabled = isEnabledButton(systemData, info);
			if (!isEnabled)
			{
				button.gameObject.SetActive(false);
				hideCount++;
			}
			// Ranking stays disabled until INTO_THE_LIBRARY is complete, whatever the param says.
			if (info == INFO.RANKING && !tMgr.isCompleteTutorial(TutorialDef.ID.INTO_THE_LIBRARY))
			{
				button.enabled = false;
			}
			else if (info == INFO.REGISTER_BRIDGE && !tMgr.isCompleteTutorial(TutorialDef.ID.INTO_SINGLE_QUEST) && button.gameObject.activeSelf)
			{
				button.gameObject.SetActive(false);
				hideCount++;
			}
			else
			{
				button.enabled = param.isEnabled(info);
			}
		}
		if (hideCount > 0)
		{
			// Integer division removes one cell height per pair of hidden buttons: with 3 hidden
			// and a cellHeight of 80, the height drops by 80 * (3 / 2) = 80.
			_scrollAreaSize.height -= (int)_grid.cellHeight * (hideCount / 2);
		}
		yield break;
	}

	private void Update()
	{
		// Advances the queued tasks once per frame.
		_taskQ.execute();
	}

	protected override void onEnd()
	{
		base.onEnd();
		// Ends any remaining queued tasks after the base end logic.
		_taskQ.end();
	}

	private void dispInputSerialCode()
	{
		OverlayManager om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		// Maximum length of the entered code, passed to InputDialogParam.
		int code_TEXT_LIMIT = 16;
		// Assigned once the overlay is created; the submit delegate calls dialog.addTask, so it
		// relies on the dialog having been created by then.
		SerialCodeInputDialog dialog = null;
		InputDialogParam param = new InputDialogParam(masterLocale.get(LocaleDef.COMMON.GIFT_CODE).msg, masterLocale.get(LocaleDef.COMMON.GIFT_CODE).msg, string.Empty, code_TEXT_LIMIT, 1, delegate(string code)
		{
			NetworkApiSerialCodeReceive networkApiSerialCodeReceive = new NetworkApiSerialCodeReceive();
			networkApiSerialCodeReceive.code = code;
			networkApiSerialCodeReceive.successConnectCallback = delegate
			{
				dispSuccessSerialCodeDialog(dialog);
			};
			dialog.addTask(new NetworkApiTask(networkApiSerialCodeReceive));
		}, null);
		_taskQ.add(new GameMainWaitDialogTask(delegate(System.Func<System.Action, System.Action> createCB, List<IHandle> hdls, System.Action<AbstractOverlay> onCreated)
		{
			param.onEnd = createCB(param.onEnd);
			om.createSerialCodeInputDialog(param, hdls, delegate(SerialCodeInputDialog go)
			{
				dialog = go.GetComponent<SerialCodeInputDialog>();
				onCreated(dialog);
			});
		}, CameraManager.LAYER.OVERLAY));
	}

	private void dispSuccessSerialCodeDialog(SerialCodeInputDialog dialog)
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
		CommonDialogSingleButtonParam commonDialogSingleButtonParam = new CommonDialogSingleButtonParam();
		commonDialogSingleButtonParam.titleLabel = masterLocale.get(LocaleDef.SERIAL_CODE.ENTERING_COMPLETE_TITLE).msg;
		commonDialogSingleButtonParam.contentLabel = masterLocale.get(LocaleDef.SERIAL_CODE.ENTERING_COMPLETE_CONTENT).msg;
		commonDialogSingleButtonParam.button.label = masterLocale.get(LocaleDef.COMMON.OK).msg;
		MessageWindowParam messageWindowParam = null;
		// Queued on the input dialog's own task list instead of _taskQ, so the success message is
		// run by that dialog.
		dialog.addTask(new GameMainWaitDialogTask(commonDialogSingleButtonParam, messageWindowParam, true, false));
	}

	private bool dispAccountInviteCodeDialog()
	{
		// Returns false without queuing while another flow is pending.
		if (!_taskQ.isEmpty)
		{
			return false;
		}
		Auth auth = SingletonBase<DataManager>.getInstance().auth.get();
		_taskQ.add(new GameMainWaitDialogTask(new AccountInviteCodeConfirmDialogParam(auth.inviteCode, auth.inviteCount, auth.inviteCountMax)));
		return true;
	}

	protected override bool close(System.Action callback = null)
	{
		// Wraps the caller's callback so that the currency display is hidden first, then the
		// callback runs if one was given.
		return base.close(delegate
		{
			if (_currencyDisp != null)
			{
				_currencyDisp.undisp();
			}
			if (callback != null)
			{
				callback();
			}
		});
	}

	/// <summary>
	/// Returns false if any mask applies. inReview hides its four entries, and the disabled invite
	/// or serial-code flags hide INVITATION_CODE or GIFT_CODE.
	/// </summary>
	private bool isEnabledButton(SystemData systemData, INFO info)
	{
		if (systemData.inReview && CockpitInfoDialog.HIDE_IN_REVIEWS.isUp(info))
		{
			return false;
		}
		if (!systemData.isEnableInvite && CockpitInfoDialog.HIDE_DISABLE_INVITE.isUp(info))
		{
			return false;
		}
		if (!systemData.isEnableSCode && CockpitInfoDialog.HIDE_DISABLE_SERIAL_CODE.isUp(info))
		{
			return false;
		}
		return true;
	}

	static CockpitInfoDialog()
	{
		URL_TERMS = NetworkConfig.URL_ROOT + "static/terms.html";
		// The rights page name includes ApplicationConfig.PLATFORM, so each platform loads its own
		// file under URL_ROOT.
		URL_RIGHTS = NetworkConfig.URL_ROOT + "static/rights_" + ApplicationConfig.PLATFORM + ".html";
		HIDE_IN_REVIEWS = new EnumBit32<INFO>(INFO.GIFT_CODE, INFO.INVITATION_CODE, INFO.CONTACT_US, INFO.REGISTER_BRIDGE);
		HIDE_DISABLE_INVITE = new EnumBit32<INFO>(INFO.INVITATION_CODE);
		HIDE_DISABLE_SERIAL_CODE = new EnumBit32<INFO>(INFO.GIFT_CODE);
	}
}
