/*
 * Wraps one overlay dialog as an ITask so a task system can wait for it to close. Each constructor
 * only records a deferred creation closure and wraps the dialog's end callback; nothing is built
 * until init runs that closure through the OverlayManager singleton. The closure loads the dialog
 * (sometimes with a message window beside it) into the shared handle list, displays it, and
 * reports back so update knows creation has finished. update returns MOVE until the overlay
 * exists, queued child tasks are done and the end callback has fired, then SUCCESS; end stops
 * everything still open and unloads the collected handles.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Instances are single-use: init runs the creation closure once and then clears it.
/// </summary>
public class GameMainWaitDialogTask : ITask {
    // クラス毎の処理
	
    #region public
	
    public GameMainWaitDialogTask(
        CommonDialogSingleButtonParam param,
		MessageWindowParam messageParam = null,
        bool attachMask = true,
        bool clickMaskClose = false)
    {
        // Wrapping onEnd here, before anything is built, means the dialog's own end callback will
        // also frame out any stored message window and set the end flag that update waits for; the
        // caller's original onEnd still runs first.
        param.onEnd = this.createOnEndCB(param.onEnd);
        // Only stored here; init invokes it with a callback that records the overlay, and
        // onCreated must be called for update to ever leave its creation wait.
        this._createDialog = (Action<AbstractOverlay> onCreated) => {
            OverlayManager om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
            // The same _hdls list is handed to the dialog builder and the message window builder,
            // so whatever handles they record are unloaded together in end.
            om.createCommonDialogSingleButton(param, this._hdls, (CommonDialogSingleButton d) => {
                Action onClick = () => {};
                // The mask closes the dialog only when both flags are true; with the defaults
                // (attachMask true, clickMaskClose false) the mask is attached but clicking it
                // runs the empty action.
                if (attachMask && clickMaskClose) {
                    onClick = () => {
                        d.onClickClose();
                    };
                }
                // With a message window, display waits until the window has loaded, so both
                // overlays go into one dispOverlay call and onCreated is delayed until then.
                if (messageParam != null) {
                    om.createMessageWindow(messageParam, this._hdls, (MessageWindow mw) => {
                        // Kept in the field so the wrapped onEnd and end can frame it out later.
                        this._messageWindow = mw;
                        om.dispOverlay(attachMask, onClick, d, this._messageWindow);
                        onCreated(d);
                    });
                } else {
                    om.dispOverlay(attachMask, onClick, d);
                    onCreated(d);
                }
            });
        };
    }

    public GameMainWaitDialogTask(
        CommonDialogSingleButtonParam param,
        CameraManager.LAYER layer)
    {
        // Here the layer comes from the caller; setup hands it to the private dispOverlay, which
        // dispatches only OVERLAY, OVERLAY_NEAR_2D and SYSTEM and asserts on any other value.
        this.setup<CommonDialogSingleButton, CommonDialogSingleButtonParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createCommonDialogSingleButton,
            null,
            layer);
    }

    public GameMainWaitDialogTask(
        CommonDialogDoubleButtonParam param,
        MessageWindowParam messageParam = null,
        bool attachMask = true,
        bool clickMaskClose = false) {
        // Same flow as the single-button overload above, building a double-button dialog; mask
        // flags, the optional message window and the onEnd wrapping behave the same way.
        param.onEnd = this.createOnEndCB(param.onEnd);
        this._createDialog = (Action<AbstractOverlay> onCreated) => {
            OverlayManager om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
            om.createCommonDialogDoubleButton(param, this._hdls, (CommonDialogDoubleButton d) => {
                Action onClick = () => {};
                if (attachMask && clickMaskClose) {
                    onClick = () => {
                        d.onClickClose();
                    };
                }
                if (messageParam != null) {
                    om.createMessageWindow(messageParam, this._hdls, (MessageWindow mw) => {
                        this._messageWindow = mw;
                        om.dispOverlay(attachMask, onClick, d, this._messageWindow);
                        onCreated(d);
                    });
                } else {
                    om.dispOverlay(attachMask, onClick, d);
                    onCreated(d);
                }
            });
        };
    }

    public GameMainWaitDialogTask(
        CommonDialogThreeButtonParam param,
        Action maskCallback = null) {
        param.onEnd = this.createOnEndCB(param.onEnd);
        this._createDialog = (Action<AbstractOverlay> onCreated) => {
			OverlayManager om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
            om.createCommonDialogThreeButton(param, this._hdls, (CommonDialogThreeButton d) => {
				// maskCallback is passed straight through, so with the default argument the
				// manager receives null rather than an empty action.
				om.dispOverlay(maskCallback, d);
				onCreated(d);
			});
        };
    }

    public GameMainWaitDialogTask(CommonDialogScrollviewParam param) {
		// Plain setup path: no custom display callback, so setup shows the dialog on the OVERLAY
		// layer and the task ends when the dialog's onEnd fires.
		this.setup<CommonDialogScrollview, CommonDialogScrollviewParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createCommonDialogScrollview,
            null,
            CameraManager.LAYER.OVERLAY);
    }
	
	public GameMainWaitDialogTask(
		MissionDialogParam param,
        MessageWindowParam mwParam = null) {
		param.onEnd = this.createOnEndCB(param.onEnd);
		this._createDialog = (Action<AbstractOverlay> onCreated) => {
			OverlayManager om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
            om.createMissionDialog(param, this._hdls, (MissionDialog d) => {
                // With a message window the dialog is linked to it and a mask click both closes
                // the dialog and frames the window out; without one, a mask click only closes the
                // dialog.
                if (mwParam != null) {
                    om.createMessageWindow(mwParam, this._hdls, (MessageWindow mw) => {
                        this._messageWindow = mw;
                        d.messageWindow = mw;
                        om.dispOverlay(() => {
                            d.onClickClose();
                            mw.frameOut();
                        }, d, mw);
                        onCreated(d);
                    });
                } else {
                    om.dispOverlay(() => {
                        d.onClickClose();
                    }, d);
                    onCreated(d);
                }
			});
		};
	}

    public GameMainWaitDialogTask(
        MissionClearBonusDialogParam param)
    {
        this.setup<MissionClearBonusDialog, MissionClearBonusDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createMissionClearBonusDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    public GameMainWaitDialogTask(
        MissionClearTopRankerDialogParam param)
    {
        this.setup<MissionClearTopRankerDialog, MissionClearTopRankerDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createMissionClearBonusDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    public GameMainWaitDialogTask(
        TreasureGetDialogParam param)
    {
        // Like the other plain setup overloads, the only way this task reaches SUCCESS is the
        // dialog invoking its wrapped onEnd.
        this.setup<TreasureGetDialog, TreasureGetDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createTreasureGetDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    public GameMainWaitDialogTask(PrizeConfirmationDialogParam param) {
		this.setup<PrizeConfirmationDialog, PrizeConfirmationDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createPrizeConfirmDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }
	
	public GameMainWaitDialogTask(PrizeSelectionDialogParam param) {
		this.setup<PrizeSelectionDialog, PrizeSelectionDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createPrizeSelectionDialog,
            null,
            CameraManager.LAYER.OVERLAY);
	}
	
	public GameMainWaitDialogTask(DungeonResultRankingDialogParam param) {
	    this.setup<DungeonResultRankingDialog, DungeonResultRankingDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createDungeonResultRankingDialog,
            null,
            CameraManager.LAYER.OVERLAY);
	}
	
	public GameMainWaitDialogTask(GiftBoxDialogParam param) {
		this.setup<GiftBoxDialog, GiftBoxDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createGiftBoxDialog,
            null,
            CameraManager.LAYER.OVERLAY);
	}
	
	public GameMainWaitDialogTask(
        CommonDialogDungeonChargeParam param)
    {
		this.setup<CommonDialogDungeonCharge, CommonDialogDungeonChargeParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createCommonDialogDungeonCharge,
            null,
            CameraManager.LAYER.OVERLAY);
	}
	
	public GameMainWaitDialogTask(SelectGetAvatarDialogParam param, ITask task) {
		param.onEnd = this.createOnEndCB(param.onEnd);
		this._createDialog = (Action<AbstractOverlay> onCreated) => {
            // The extra task is queued when init runs this closure, not at construction; update
            // keeps returning MOVE until it has finished too, even after the dialog itself has
            // ended.
            if (task != null) {
                this._taskQ.add(task);
            }
			OverlayManager om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
            om.createSelectGetAvatarDialog(param, this._hdls, (SelectGetAvatarDialog d) => {
				// Shown through the single-overlay dispOverlay overload, with no mask flag or mask
				// callback passed.
				om.dispOverlay(d);
				onCreated(d);
			});
		};
    }
	
	public GameMainWaitDialogTask(
        SelectGetAvatarConfirmDialogParam param)
    {
		this.setup<SelectGetAvatarConfirmDialog, SelectGetAvatarConfirmDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createSelectGetAvatarConfirmDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    /// <note>
    /// このクラスの処理は単体では不可能なアニメーションが処理に入っているため、
    /// このダイアログを作成する際には、MonolithRouletteの派生クラスを別途実装してその中でセットアップするようにしてください。
    /// </note>
    public GameMainWaitDialogTask(MonolithRouletteDialogParam param) {
        this.setup<MonolithRoulette, MonolithRouletteDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createMonolithRoulette,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    public GameMainWaitDialogTask(TempItemDialogParam param) {
        this.setup<TempItemDialog, TempItemDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createTempItemDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    public GameMainWaitDialogTask(MasterCardInfoDialogParam param) {
        // Plain setup path on the OVERLAY layer; the dialog's handles go into _hdls and are
        // released in end.
        this.setup<MasterCardInfoDialog, MasterCardInfoDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createMasterCardInfoDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    public GameMainWaitDialogTask(TreasureInfoDialogParam param) {
        this.setup<TreasureInfoDialog, TreasureInfoDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createTreasureInfoDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }
	
	public GameMainWaitDialogTask(DeckSelectDialogParam param) {
		this.setup<DeckSelectDialog, DeckSelectDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createDeckSelectDialog,
            null,
            CameraManager.LAYER.OVERLAY);
	}
	
	public GameMainWaitDialogTask(InputDialogParam param) {
		this.setup<InputDialog, InputDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createInputDialog,
            null,
            CameraManager.LAYER.OVERLAY);
	}
	
	public GameMainWaitDialogTask(
        FriendListDialogParam param,
        MessageWindowParam mwp) {
		param.onEnd = this.createOnEndCB(param.onEnd);
		this._createDialog = (Action<AbstractOverlay> onCreated) => {
			OverlayManager om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
            om.createFriendListDialog(param, this._hdls, (FriendListDialog d) => {
                // This overload always builds a message window from mwp and stores it both in the
                // field and on the param, so the friend list dialog can reach it.
                om.createMessageWindow(mwp, this._hdls, (MessageWindow mw) => {
                    this._messageWindow = mw;
                    param.messageWindow = this._messageWindow;
					// A mask click closes the list and frames out the stored message window
					// together.
					om.dispOverlay(() => {
						d.onClickClose();
                        this._messageWindow.frameOut();
                    }, d, this._messageWindow);
                    onCreated(d);
                });
            });
        };
	}
	
	public GameMainWaitDialogTask(FriendDetailDialogParam param) {
		this.setup<FriendDetailDialog, FriendDetailDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createFriendDetailDialog,
            null,
            CameraManager.LAYER.OVERLAY);
	}

    public GameMainWaitDialogTask(CharacterSelectDialogParam param) {
		this.setup<CharacterSelectDialog, CharacterSelectDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createCharacterSelectDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }
	
	public GameMainWaitDialogTask(RivalDetailDialogParam param) {
		this.setup<RivalDetailDialog, RivalDetailDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createRivalDetailDialog,
            null,
            CameraManager.LAYER.OVERLAY);
	}
	
	public GameMainWaitDialogTask(CockpitInfoDialogParam param) {
		this.setup<CockpitInfoDialog, CockpitInfoDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createInfoDialog,
            null,
            CameraManager.LAYER.OVERLAY);
	}
	
	public GameMainWaitDialogTask(
        MessageWindowParam param,
        Action maskCB = null,
        bool attachMask = true) {
        // A bare message window has no onEnd, so its closeCallback is wrapped instead; the
        // wrapper's closeMessageWindow finds the field empty here because this overload never sets
        // _messageWindow.
        param.closeCallback = this.createOnEndCB(param.closeCallback);
        this._createDialog = (Action<AbstractOverlay> onCreated) => {
			OverlayManager om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
            om.createMessageWindow(param, this._hdls, (MessageWindow d) => {
				// attachMask and maskCB go straight to the manager; with the defaults the mask is
				// attached and its callback is null.
				om.dispOverlay(attachMask, maskCB, d);
				onCreated(d);
			});
		};
	}
	
	public GameMainWaitDialogTask(ShopDialogParam param) {
		this.setup<ShopDialog, ShopDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createShopDialog,
            null,
            CameraManager.LAYER.OVERLAY);
	}

    public GameMainWaitDialogTask(ShopBuyNonBillingDialogParam param, MessageWindowParam mwParam = null) {
        param.onEnd = this.createOnEndCB(param.onEnd);
        this._createDialog = (Action<AbstractOverlay> onCreated) => {
            OverlayManager om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
            om.createShopBuyNonBillingDialog(param, this._hdls, (ShopBuyNonBillingDialog d) => {
                if (mwParam != null) {
                    om.createMessageWindow(mwParam, this._hdls, (MessageWindow mw) => {
                        this._messageWindow = mw;
                        d.messageWindow = this._messageWindow;
                        // The handler nulls the captured dialog and the field after use, so a
                        // second mask click skips both onClickCancel and frameOut, and the wrapped
                        // onEnd and end then find no window to frame out.
                        om.dispOverlay(() => {
                            if (d != null) {
                                d.onClickCancel();
                                d = null;
                            }
		
                            if (this._messageWindow != null) {
                                this._messageWindow.frameOut();
                            }
                            this._messageWindow = null;
                        }, d, this._messageWindow);
                        onCreated(d);
                    });
                } else {
                    om.dispOverlay(() => {
                        d.onClickCancel();
                    }, d);
                    onCreated(d);
                }
            });
        };
    }

	public GameMainWaitDialogTask(ItemDialogParam param)
    {
		this.setup<ItemDialog, ItemDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createItemDialog,
            null,
            CameraManager.LAYER.OVERLAY);
	}

    // Shop->掲示板広告ミッション（購入を促すミッション）
    public GameMainWaitDialogTask(ShopBuyBillingDialogParam param, MessageWindowParam mwParam = null) {
        param.onEnd = this.createOnEndCB(param.onEnd);
        this._createDialog = (Action<AbstractOverlay> onCreated) => {
            OverlayManager om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
            // Mirrors the non-billing shop overload, building the billing dialog instead.
            om.createShopBuyBillingDialog(param, this._hdls, (ShopBuyBillingDialog d) => {
                if (mwParam != null) {
                    om.createMessageWindow(mwParam, this._hdls, (MessageWindow mw) => {
                        this._messageWindow = mw;
                        d.messageWindow = this._messageWindow;
                        om.dispOverlay(() => {
                            if (d != null) {
                                d.onClickCancel();
                                d = null;
                            }
		
                            if (this._messageWindow != null) {
                                this._messageWindow.frameOut();
                            }
                            this._messageWindow = null;
                        }, d, this._messageWindow);
                        onCreated(d);
                    });
                } else {
                    // This branch also checks d for null and clears it, so only the first mask
                    // click cancels the dialog.
                    om.dispOverlay(() => {
                        if (d != null) {
                            d.onClickCancel();
                            d = null;
                        }
                    }, d);
                    onCreated(d);
                }
            });
        };
    }

	public GameMainWaitDialogTask(
        RankingResultListDialogParam param)
    {
		this.setup<RankingResultListDialog, RankingResultListDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createRankingResultListDialog,
            null,
            CameraManager.LAYER.OVERLAY);
	}
	
	public GameMainWaitDialogTask(
        NoticeDetailDialogParam param)
    {
		this.setup<NoticeDetailDialog, NoticeDetailDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createNoticeDialog,
            null,
            CameraManager.LAYER.OVERLAY);
	}
	
	public GameMainWaitDialogTask(
        Action<Func<Action, Action>, List<IHandle>, Action<AbstractOverlay>> createDialog,
        CameraManager.LAYER layer = CameraManager.LAYER.OVERLAY)
    {
        this._createDialog = (Action<AbstractOverlay> onCreated) => {
            // The caller's builder receives createOnEndCB so it can wrap its own end callbacks
            // with the same close-and-flag behaviour, plus the handle list and a completion
            // callback; if no wrapped callback ever fires, update never returns SUCCESS.
            createDialog(this.createOnEndCB, this._hdls, (AbstractOverlay o) => {
                this.dispOverlay(layer, o);
                onCreated(o);
            });
        };
    }

    #region LostArchiveOverlay
    /// <summary>エネミーダイアログ</summary>
    public GameMainWaitDialogTask(LostArchiveDialogEnemyParam param)
    {
        // Supplying a display callback makes setup skip its own layer-based display, so the
        // OVERLAY argument below is not used; the callback shows the dialog with its mask wired to
        // onClickMask.
        this.setup<LostArchiveDialogEnemy, LostArchiveDialogEnemyParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createLostDialogEnemy,
            delegate (LostArchiveDialogEnemy dialog)
            {
                //エネミーダイアログはシーンの戻るボタンで閉じるためマスクだけ貼る
                SingletonBaseWithGameObject<OverlayManager>.getInstance().dispOverlay(dialog.onClickMask, dialog);
            },
            CameraManager.LAYER.OVERLAY);
    }

    /// <summary>メモリアルカードゲットダイアログ </summary>
    public GameMainWaitDialogTask(LostArchiveGetCardParam param)
    {
        this.setup<LostArchiveGetCard, LostArchiveGetCardParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createLostGetCardDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    #endregion
    public GameMainWaitDialogTask(
       ClanIdResultDialogParam param)
    {
        this.setup<ClanIdResultDialog, ClanIdResultDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createClanIdResultDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

	public GameMainWaitDialogTask(
        RankersActionResultScrollviewDialogParam param)
    {
		this.setup<RankersActionResultScrollviewDialog, RankersActionResultScrollviewDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createRankersActionResultScrollviewDialog,
            null,
			CameraManager.LAYER.OVERLAY);
	}

	#region TutorialMessage
	// シナリオメッセージウィンドウ
    public GameMainWaitDialogTask(TutorialMessageWindowParam param) {
        param.onEnd = this.createOnEndCB(param.onEnd);
        this._createDialog = (Action<AbstractOverlay> onCreated) => {
			OverlayManager om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
            om.createTutorialMessageWindow(param, this._hdls, (TutorialMessageWindow d) => {
				// The mask gets AbstractScreenMask.ALPHA_TYPE.ZERO and no click callback, so only
				// the window's wrapped onEnd lets this task finish.
				om.dispOverlay(AbstractScreenMask.ALPHA_TYPE.ZERO, d);
				onCreated(d);
			});

		};
	}
	#endregion
	#region QuestionChoice
	// 選択肢ダイアログ
    public GameMainWaitDialogTask(QuestionChoiceDialogParam param) {
        // Plain setup path; the choice result is reported through the param's own callbacks, and
        // the wrapped onEnd marks the task done.
        this.setup<QuestionChoiceDialog, QuestionChoiceDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createQuestionChoiceDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }
    #endregion

    #region HeroQuestionnaire
    // アンケート結果ダイアログ
    public GameMainWaitDialogTask(HeroQuestionnaireResultDialogParam param)
    {
        this.setup<HeroQuestionnaireResultDialog, HeroQuestionnaireResultDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createHeroQuestionnaireResultDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }
    #endregion

    #region HeroResultPrize
    /// <summary>
    /// プレゼント受け取り確認ダイアログ
    /// </summary>
    /// <param name="param">HeroResultPrizeDialogParam</param>
    public GameMainWaitDialogTask(HeroResultPrizeDialogParam param) {
        this.setup<HeroResultPrizeDialog, HeroResultPrizeDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createHeroResultPrizeDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }
    /// <summary>
    /// プレゼント受け取り確認ダイアログ（動画視聴）
    /// </summary>
    /// <param name="param">HeroResultPrizeWacthDialogParam</param>
    public GameMainWaitDialogTask(HeroResultPrizeWacthDialogParam param) {
        this.setup<HeroResultPrizeWacthDialog, HeroResultPrizeWacthDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createHeroResultPrizeWatchDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }
    #endregion

    #region WebView
    // WEBビューポップアップ
    public GameMainWaitDialogTask(CommonDialogWebViewParam param) {
        // Plain setup path on the OVERLAY layer, ending when the web view dialog fires its onEnd.
        this.setup<CommonDialogWebView, CommonDialogWebViewParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createCommonDialogWebView,
            null,
            CameraManager.LAYER.OVERLAY);
    }
    #endregion

    #region CommonDialog
    // シンプル選択ダイアログ
    public GameMainWaitDialogTask(
        CommonDialogSingleOrderSelectParam param,
        System.Action<CommonDialogSingleOrderSelectParam,
        List<IHandle>,
        System.Action<CommonDialogSingleOrderSelect>> create = null) {

            // A caller may inject any builder with the same signature; null falls back to the
            // OverlayManager's, and display and end handling stay the same either way.
            if(create == null) {
                create = SingletonBaseWithGameObject<OverlayManager>.getInstance().createCommonDialogSingleOrderSelect;
            }
            this.setup<CommonDialogSingleOrderSelect, CommonDialogSingleOrderSelectParam>(param, create, null, CameraManager.LAYER.OVERLAY);
    }
    // シンプル2択ダイアログ
    public GameMainWaitDialogTask(CommonDialogDoubleOrderSelectParam param) {
        this.setup<CommonDialogDoubleOrderSelect, CommonDialogDoubleOrderSelectParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createCommonDialogDoubleOrderSelect,
            null,
            CameraManager.LAYER.OVERLAY);
    }
    // シンプル3択ダイアログ
    public GameMainWaitDialogTask(CommonDialogTripleOrderSelectParam param) {
        this.setup<CommonDialogTripleOrderSelect, CommonDialogTripleOrderSelectParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createCommonDialogTripleOrderSelect,
            null,
            CameraManager.LAYER.OVERLAY);
    }
    // おすすめダイアログ
    public GameMainWaitDialogTask(CommonDialogRecommendParam param) {
        // Plain setup path; only the builder method and dialog type differ from the neighbouring
        // overloads.
        this.setup<CommonDialogRecommend, CommonDialogRecommendParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createRecommendDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }
    // ランキング結果ダイアログ
    public GameMainWaitDialogTask(RankingResultDialogParam param) {
        this.setup<RankingResultDialog, RankingResultDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createRankingResultDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }
    // コイン年齢確認ダイアログ
    public GameMainWaitDialogTask(ShopAgeInputDialogParam param) {
        this.setup<ShopAgeInputDialog, ShopAgeInputDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createShopAgeInputDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }
    // カード詳細ダイアログ
    public GameMainWaitDialogTask(CardInfoDialogParam param) {
        this.setup<CardInfoDialog, CardInfoDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createCardInfoDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }
    // お宝特訓取得ダイアログ
    public GameMainWaitDialogTask(FoundTreasureGetDialogParam param) {
        this.setup<FoundTreasureGetDialog, FoundTreasureGetDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createFoundTreasureGetDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }
    // subCategory:コンフィグ ダイアログ
    public GameMainWaitDialogTask(ConfigDialogParam param) {
        this.setup<ConfigDialog, ConfigDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createConfigDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    // 課金石購入確認(subCategory:ショップ(コイン)側)
    public GameMainWaitDialogTask(BillingStoneConfirmDialogParam param) {
        // Plain setup path on OVERLAY; resources loaded for the confirmation are unloaded when the
        // task's end runs.
        this.setup<BillingStoneConfirmDialog, BillingStoneConfirmDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createBillingStoneConfirmDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    // 休憩所ダイアログ
    public GameMainWaitDialogTask(RestDialogParam param) {
        this.setup<RestDialog, RestDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createRestDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    // らんクエ飛行機のメダル
    public GameMainWaitDialogTask(GetMasterMedalConfirmDialogParam param) {
        this.setup<GetMasterMedalConfirmDialog, GetMasterMedalConfirmDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createGetMasterMedalConfirmDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    // サブカテゴリに独立したウィンドウの為にOverlayManagerにコマンド追加
    // ランキングダイアログ
    public GameMainWaitDialogTask(RankingDialogParam param) {
        this.setup<RankingDialog, RankingDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createRankingDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    // ランキング状況条件ダイアログ
    public GameMainWaitDialogTask(
        RankingPointUpConditionDialogParam param, 
        CameraManager.LAYER layer = CameraManager.LAYER.OVERLAY) {
        // Default layer is OVERLAY; a caller may pass OVERLAY_NEAR_2D or SYSTEM, the other layers
        // that dispOverlay dispatches.
        this.setup<RankingPointUpConditionDialog, RankingPointUpConditionDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createRankingPointUpConditionDialog,
            null,
            layer);
    }

    // ダンジョンに再挑戦
    public GameMainWaitDialogTask(DungeonReChallengeDialogParam param) {
        this.setup<DungeonReChallengeDialog, DungeonReChallengeDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createDungeonReChallengeDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

	public GameMainWaitDialogTask(AccountInviteCodeConfirmDialogParam param) {
		this.setup<AccountInviteCodeConfirmDialog, AccountInviteCodeConfirmDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createAccountInviteCodeConfirmDialog,
            null,
            CameraManager.LAYER.OVERLAY);
	}

	//お知らせダイアログ
    public GameMainWaitDialogTask(NoticeListDialogParam param) {
        this.setup<NoticeListDialog, NoticeListDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createNoticeListDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    // Lostアーカイブ出現率ダイアログ
    public GameMainWaitDialogTask(EnemyStatusDialogParam param) {
        this.setup<EnemyStatusDialog, EnemyStatusDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createEnemyStatusDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    public GameMainWaitDialogTask(ReloadCategorySelectDialogParam param) {
        this.setup<ReloadCategorySelectDialog, ReloadCategorySelectDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createReloadCategorySelectDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    // 二つのボタンと変化するテキストを組み合わせたダイアログ
    public GameMainWaitDialogTask(CommonDialogScrollViewDoubleButtonParam param) {
        // Three-type setup: the builder accepts the interface
        // ICommonDialogScrollviewDoubleButtonParam, while setup still needs the concrete param
        // type to wrap its onEnd.
        this.setup<CommonDialogScrollViewDoubleButton, ICommonDialogScrollviewDoubleButtonParam, CommonDialogScrollViewDoubleButtonParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createCommonDialogScrollviewDoubleButton,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    // 条件ダイアログ表示（ダンジョン起動時のみ対応仕様）
    public GameMainWaitDialogTask(ConditionDialogParam param) {
        this.setup<ConditionDialog, ConditionDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createConditionDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    //カード売却ダイアログ
    public GameMainWaitDialogTask(CardSaleDialogParam param) {
        this.setup<CardSaleDialog, CardSaleDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createCardSaleDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    // LostArchiveポップアップ:
    public GameMainWaitDialogTask(LostArchiveDialogPopupParam param) {
        // Plain setup path, unlike the LostArchive enemy dialog above, which supplies its own
        // display callback.
        this.setup<LostArchiveDialogPopup, LostArchiveDialogPopupParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createLostPopupDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    // 遷移可能なメイン精霊のカテゴリを取得。 
    public GameMainWaitDialogTask(ChangeAvatarCategoryDialogParam param) {
        this.setup<ChangeAvatarCategoryDialog, ChangeAvatarCategoryDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createChangeAvatarCategoryDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    // コモンダイアログミニメッセージタイプ
    public GameMainWaitDialogTask(CommonDialogMiniMessageParam param) {
        this.setup<CommonDialogMiniMessage, CommonDialogMiniMessageParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createCommonDialogMiniMessage,
            null,
            CameraManager.LAYER.OVERLAY);
    }

    // 精霊獲得時の事後確認ダイアログ
    #region SelectGetAvatarLastConfirmParam
    public GameMainWaitDialogTask(SelectGetAvatarLastConfirmDialogParam param) {
        // Because a display callback is given, the OVERLAY layer argument here is never used by
        // setup.
        this.setup<SelectGetAvatarLastConfirmDialog, SelectGetAvatarLastConfirmDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createSelectGetAvatarLastConfirmDialog,
            (d) => {
                // The dialog is displayed first and only then has its whole object hierarchy moved
                // to the OVERLAY_NEAR_2D layer.
                SingletonBaseWithGameObject<OverlayManager>.getInstance().dispOverlay(d);
                d.gameObject.SetLayerRecursively((int)CameraManager.LAYER.OVERLAY_NEAR_2D);
            },
            CameraManager.LAYER.OVERLAY);
    }
    #endregion SelectGetAvatarLastConfirmParam
    #region IconInfoDialog addstart_k0060
    // アイコン情報ダイアログ
	public GameMainWaitDialogTask(IconInfoDialogParam param) {
		this.setup<IconInfoDialog, IconInfoDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createIconInfoDialog,
            null,
            CameraManager.LAYER.OVERLAY);
	}
    #endregion addend_k0060
    #region addstart_k0123
    // キャラクターHP復活使用確認ダイアログ
    public GameMainWaitDialogTask(CommonDialogCharacterHpDoubleButtonParam param) {
        // Plain setup path; the dialog's wrapped onEnd is the only way this task ends on its own.
        this.setup<CommonDialogCharacterHpDoubleButton, CommonDialogCharacterHpDoubleButtonParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createCommonDialogCharacterHpDoubleButton,
            null,
            CameraManager.LAYER.OVERLAY);
    }
    #endregion addend_k0123
    #region addstart_k0135
    // ヘルプダイアログ関連
    public GameMainWaitDialogTask(HelpDialogParam param) {
        this.setup<HelpDialog, HelpDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createHelpDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }
    #endregion addend_k0135

    #region prize_k0348
    // 受け取り帳ダイアログ関連
    // 受け取り帳ダイアログ(一覧)
    public GameMainWaitDialogTask(PrizeDialogParam param) {
        // Plain setup path on the OVERLAY layer.
        this.setup<PrizeDialog, PrizeDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createPrizeDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }       
    #endregion

    // アドベンチャーRPG
    #region AdventureRpg
    /// <summary>
    /// ダンジョン情報ダイアログ
    /// </summary>
    public GameMainWaitDialogTask(DungeonInformationDialogParam param) {
		this.setup<DungeonInformationDialog, DungeonInformationDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createDungeonInfoDialog,
            null,
            CameraManager.LAYER.OVERLAY);
	}
    #endregion

    #region AdventureRpg_ADD
    /// <summary>
    /// 画像シンプル表示ダイアログ
    /// </summary>
    public GameMainWaitDialogTask(ImageSimpleDispDialogParam param, System.Action<ImageSimpleDispDialog> onCreated) {
        this.setup<ImageSimpleDispDialog, ImageSimpleDispDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createImageSimpleDispDialog,
            (d) => {
                // The caller's callback runs before display, so it can adjust the dialog first;
                // passing null skips it.
                if (onCreated != null) {
                    onCreated(d);
                }
                // false goes in the position other calls use for attachMask, together with a null
                // mask callback.
                SingletonBaseWithGameObject<OverlayManager>.getInstance().dispOverlay(false, null, d);
            },
            CameraManager.LAYER.OVERLAY);

    }
    #endregion

    #region AdventureRpg_ADD
    /// <summary>
    /// 宝シンプル表示ダイアログ
    /// </summary>
    public GameMainWaitDialogTask(TreasureSimpleDispDialogParam param, System.Action<TreasureSimpleDispDialog> onCreated) {
        this.setup<TreasureSimpleDispDialog, TreasureSimpleDispDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createTreasureSimpleDispDialog,
            (d) => {
                // Same order as the image dialog: caller callback first, then display with the
                // mask flag false.
                if (onCreated != null) {
                    onCreated(d);
                }
                SingletonBaseWithGameObject<OverlayManager>.getInstance().dispOverlay(false, null, d);
            },
            CameraManager.LAYER.OVERLAY);
    }
    #endregion

    #region AdventureRpg_ADD
    /// <summary>
    /// 宝箱ダイアログ 
    /// 宝シンプル表示ダイアログと構造は同じだが、分けておかないと修正が入った時にまずそう
    /// </summary>
    public GameMainWaitDialogTask(TreasureBoxDialogParam param) {
        this.setup<TreasureBoxDialog, TreasureBoxDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createTreasureBoxDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }
    #endregion

    #region AdventureRpg_ADD
    /// <summary>
    /// アクセサリー拡大縮小ダイアログ
    /// </summary>
    public GameMainWaitDialogTask(AvatarZoomDialogParam param) {
        // Plain setup path; the task finishes once the zoom dialog invokes its wrapped onEnd.
        this.setup<AvatarZoomDialog, AvatarZoomDialogParam>(
            param,
            SingletonBaseWithGameObject<OverlayManager>.getInstance().createAvatarZoomDialog,
            null,
            CameraManager.LAYER.OVERLAY);
    }
    #endregion
    #endregion
    #endregion

    #region protected
    /// <summary>
    /// Leaves the creation closure null; a derived class must call setup before init, otherwise
    /// init marks the task created and ended, and the first update returns SUCCESS once the task
    /// queue is empty.
    /// </summary>
    protected GameMainWaitDialogTask() {
    }

    /// <summary>
    /// Queued tasks run inside update once the overlay exists, and the task keeps returning MOVE
    /// until the queue is empty; end force-stops whatever is left.
    /// </summary>
    public void addTask(ITask task) {
        this._taskQ.add(task);
    }

    public virtual void init() {
        if (this._createDialog != null)
        {
            // Cleared before the builder is invoked, so a builder that reports back synchronously
            // still leaves _isCreated true; setting it afterwards would overwrite that.
            this._isCreated = false;
            this._createDialog((AbstractOverlay o) => {
                this._isCreated = true;
                this._overlay = o;
            });
            // Nulling the closure makes creation one-shot: a second init call finds it null and
            // takes the else branch, marking the task created and ended.
            this._createDialog = null;
        }

        else
        {
            this._isCreated = true;
            this._isDialogEnd = true;
        }
    }

    public virtual TaskSystem.RESULT update()
    {
        // Example with one queued task: frames before the creation callback return MOVE; then the
        // queue runs and MOVE continues while the task is pending; once the queue is empty, MOVE
        // continues until onEnd sets _isDialogEnd; only then does update return SUCCESS.
        if (_isCreated == false)
        {
            return TaskSystem.RESULT.MOVE;
        }

        // The queue is driven only after creation, so queued tasks never run before the overlay
        // has been reported.
        this._taskQ.execute();

        if (this._taskQ.isEmpty == false)
        {
            return TaskSystem.RESULT.MOVE;
        }

        if (this._isDialogEnd == false)
        {
            return TaskSystem.RESULT.MOVE;
        }

        // Dropping the reference on success leaves closeDialog in end with nothing to force-end;
        // it only force-ends an overlay when the task is stopped before finishing.
        this._overlay = null;
        return TaskSystem.RESULT.SUCCESS;
    }

    public virtual void end() {
		// Queued tasks, then the overlay, then the message window are stopped before any resource
		// handle is unloaded.
		this._taskQ.forceEnd();
        this.closeDialog();
        this.closeMessageWindow();
        this.unloadResources();
    }

	/// <summary>
	/// Deferred creation shared by most constructors. IParam is the type the builder accepts and
	/// Param the concrete type whose onEnd is wrapped. A supplied onCreated fully replaces the
	/// layer display, so it must show the dialog itself, and layer is then ignored.
	/// </summary>
	protected void setup<Dialog, IParam, Param>(
		Param param,
        Action<IParam, List<IHandle>, Action<Dialog>> create,
		Action<Dialog> onCreated = null,
		CameraManager.LAYER layer = CameraManager.LAYER.OVERLAY)
	    where Dialog : AbstractOverlay
        where IParam : IDialogParam
		where Param : AbstractDialogParam, IParam
    {
		// The wrapper replaces onEnd on the caller's param object itself, so later reads of
		// param.onEnd return the wrapper.
		param.onEnd = this.createOnEndCB(param.onEnd);
		this._createDialog = (Action<AbstractOverlay> onInitialized) => {
            create(param, this._hdls, (Dialog dialog) => {
				if (onCreated != null) {
					onCreated(dialog);
				} else {
					this.dispOverlay(layer, dialog);
				}
				// onInitialized comes from init and sets _isCreated; it runs after display has
				// been requested, so update starts driving the queue only then.
				onInitialized(dialog);
			});
		};
	}

	protected void setup<Dialog, Param>(
		Param param,
		Action<Param, List<IHandle>, Action<Dialog>> create,
		Action<Dialog> onCreated = null,
		CameraManager.LAYER layer = CameraManager.LAYER.OVERLAY)
	    where Dialog : AbstractOverlay
        where Param : AbstractDialogParam {
		// The common case, where the builder takes the concrete param type, so Param fills both
		// type slots.
		this.setup<Dialog, Param, Param>(param, create, onCreated, layer);
	}
	
	#endregion

    #region private

    /// <summary>
    /// The returned wrapper runs the caller's callback first (null is allowed), then frames out any
    /// stored message window, then sets the end flag update waits for. Because closeMessageWindow
    /// clears the field, a later end does not frame the same window out again.
    /// </summary>
    private Action createOnEndCB(Action origin) {
        return () => {
            if (origin != null) {
                origin();
            }

            this.closeMessageWindow();
            this._isDialogEnd = true;
        };
    }

    private void closeDialog() {
        // Null when creation never finished or update already returned SUCCESS; in either case
        // nothing is force-ended.
        if (this._overlay == null) {
            return;
        }

        this._overlay.forceEnd();
        this._overlay = null;
    }

    private void closeMessageWindow() {
        if (this._messageWindow == null) {
            return;
        }

        this._messageWindow.frameOut();
        // Clearing the field makes repeat calls from the end wrapper and from end harmless.
        this._messageWindow = null;
    }

    /// <summary>
    /// Only three layers are dispatched; any other value trips the assertion and the overlays are
    /// never displayed.
    /// </summary>
    private void dispOverlay(CameraManager.LAYER layer, params AbstractOverlay[] overlays) {
        switch (layer) {
        case CameraManager.LAYER.OVERLAY:
            SingletonBaseWithGameObject<OverlayManager>.getInstance().dispOverlay(overlays);
            break;
        case CameraManager.LAYER.OVERLAY_NEAR_2D:
            SingletonBaseWithGameObject<OverlayManager>.getInstance().dispOverlayNear2D(overlays);
            break;
        case CameraManager.LAYER.SYSTEM:
            SingletonBaseWithGameObject<OverlayManager>.getInstance().dispSystemOverlay(overlays);
            break;
        default:
            Sys.assert(false, "Unsupported layer: " + layer);
            break;
        }
    }

    private void unloadResources() {
        ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
        // With no ResourceManager instance, the handles stay in the list and nothing is unloaded.
        if (rm == null) {
            return;
        }

        foreach (IHandle hdl in this._hdls) {
            rm.unload(hdl);
        }

        // Clearing after unloading keeps a repeated end from unloading the same handles twice.
        this._hdls.Clear();
    }
	#endregion
	
	#region other
    /// <summary>
    /// Deferred builder set by a constructor or by setup; it receives a callback that must be
    /// invoked with the created overlay, and it is null after init.
    /// </summary>
    private Action<Action<AbstractOverlay>> _createDialog;
    /// <summary>
    /// True once the builder has reported the overlay; update waits on it before running the queue.
    /// </summary>
    private bool _isCreated = false;
    /// <summary>
    /// Set only by the createOnEndCB wrapper, or by init when there is nothing to create.
    /// </summary>
    private bool _isDialogEnd = false;
    /// <summary>
    /// The created overlay, held so end can force-end it if the task stops before success.
    /// </summary>
    private AbstractOverlay _overlay = null;
    /// <summary>
    /// The message window shown beside some dialogs; it is framed out by the end wrapper or by end,
    /// whichever runs first.
    /// </summary>
    private MessageWindow _messageWindow = null;
    /// <summary>
    /// Child tasks that must all finish before update reports SUCCESS.
    /// </summary>
    private TaskQueue _taskQ = new TaskQueue(); // 管理するタスクリスト
    /// <summary>
    /// Passed to every builder call; whatever handles it holds are unloaded and cleared in end.
    /// </summary>
    private List<IHandle> _hdls = new List<IHandle>();
    #endregion
   
}
