/*
 * Drives the first-load screen. It feeds download progress to the loading bar and plays scripted
 * character messages. On first startup it also runs invite-code entry, account creation,
 * push-notification activation and a second message set, then moves to the next scene. All
 * sequencing goes through _taskQ, which Update executes every frame. Dialog and network callbacks
 * append further steps to _taskQ or to nested queues. Child prefabs register through
 * onCreatedPrefab, and isLoaded turns true only once every child has loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using static TaskSystem;

using This = FirstLoadUI;

public class FirstLoadUI : AbstractUIRoot {
	[SerializeField]
	private ExRankerFirstLoadWords _preWords = null;
	[SerializeField]
	private ExRankerFirstLoadWords _postWords = null;
	[SerializeField]
	private CSVObj _bootLocale = null;

	private const int INDEX_MSG = 0;
	private const int INDEX_IMAGE = 1;
	private const int INDEX_WAIT = 2;
	/// <summary>
	/// Maximum length passed to the invite-code input dialog.
	/// </summary>
	private const int INVIDE_CODE_LENGH_MAX = 32;
	
	private FirstLoadUICenterObject _centerObj = null;
	private FirstLoadUITopRightObject _topRightObj = null;
	private FirstLoadUIBottomObject _bottomObj = null;

	/// <summary>
	/// Every created child that implements IFirstLoadUIObject; used for load checks and for end.
	/// </summary>
	private List<IFirstLoadUIObject> _uiObjs = new List<IFirstLoadUIObject>();
	/// <summary>
	/// Index of the next message in _curWords. When the set runs out, changeWord pushes it one past
	/// Length, and the wait tasks poll for exactly that.
	/// </summary>
	private int _curMsg = 0;
	/// <summary>
	/// Set once loading starts; selectSkip refuses until then.
	/// </summary>
	private bool _isEnd = false;
	private bool _isStartUp = false;
	private FirstLoadScene _scene = null;
	private ExRankerFirstLoadWords _curWords = null;
	/// <summary>
	/// Prefab handles keyed by name, released in end and looked up by getDialogPrefab.
	/// </summary>
	private Dictionary<string, IHandle> _dialogHdls = new Dictionary<string, IHandle>();
	/// <summary>
	/// Latest values from receiveProgress, read lazily by the loading bar getters.
	/// </summary>
	private int _cur = 0;
	private int _max = 0;
	private float _per = 0f;
	private TaskQueue _taskQ = new TaskQueue();

	public override AbstractMasterUIButtonStateBase.TYPE uiType {
		get { return AbstractMasterUIButtonStateBase.TYPE.MASTER_FIRST_LOAD; }
	}
	public void init(FirstLoadScene scene, bool isStartUp) {
		base.init();
		_scene = scene;
		_isStartUp = isStartUp;
	}
	/// <summary>
	/// Ends each child first, then releases dialog handles if the ResourceManager still exists.
	/// </summary>
	public override void end() {
		base.end();
		foreach(IFirstLoadUIObject obj in _uiObjs) {
			obj.end();
		}

		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		if(rm == null) {
			return;
		}
		foreach(IHandle hdl in _dialogHdls.Values) {
			rm.unload(hdl);
		}
	}
	/// <summary>
	/// Once base and all children report loaded, this call also wires the bar getters and hides the
	/// skip button, and it does so on every call that returns true.
	/// </summary>
	public bool isLoaded() {
		if(!base.isLoaded) {
			return false;
		}
		foreach(IFirstLoadUIObject obj in _uiObjs) {
			if(!obj.isLoaded) {
				return false;
			}
		}
		// Progress is scaled to a whole percent, e.g. 0.456 becomes 45 after truncation to uint.
		_centerObj.initLoadingBar(()=>{ return (uint)_cur; }, ()=>{ return (uint)_max; }, ()=>{ return (uint)(_per * 100f); });
		_topRightObj.setSkipButtonActive(false);
		return true;
	}
	/// <summary>
	/// On startup this builds the whole scripted queue; otherwise it only hides the message frame.
	/// </summary>
	public void onStartLoading() {
		_centerObj.startBar();
		_isEnd = true;
		if(_isStartUp) {
			_curWords = _preWords;
			TaskQueue inputInviteCodeTasks = new TaskQueue();
			_taskQ.add(
				new Task(()=>{ 
					_bottomObj.frameIn();
					this.changeWord();
				}
			));
			// Waits until the scene reaches its END_TRIGGER state before waiting on the messages.
			_taskQ.add(_scene.getWaitStateTask(TitleStartTask.SEQ.END_TRIGGER));
			// Completes only when the pre-words are exhausted. Taps reach onClickNextWords through
			// FirstLoadUICenterObject.touchScreen. With 3 messages, _curMsg must reach 4.
			_taskQ.add(
				new Task(null, ()=>{
					return _curMsg > _preWords.msgs.Length ? RESULT.SUCCESS : RESULT.RUNNING;
				})
			);
			// Passing this nested queue means retries and login steps added from its dialog
			// callbacks land inside it rather than at the end of _taskQ.
			addInputInviteCodeTasks(inputInviteCodeTasks);
			_taskQ.add(inputInviteCodeTasks);
			
			// プッシュ通知アクティベート処理.
			addPushNotificationActivateTasks(_taskQ);

			_taskQ.add(
				new Task(()=>{
					// Switches to the post-words and restarts the index so changeWord shows their
					// first message.
					_curWords = _postWords;
					_curMsg = 0;
					_bottomObj.frameIn();
					this.changeWord();
				}
			));
			_taskQ.add(
				new Task(null, ()=>{
					return _curMsg > _postWords.msgs.Length ? RESULT.SUCCESS : RESULT.RUNNING;
				}, ()=>{
					_bottomObj.frameOut();
				}
			));
		} else {
			_bottomObj.frameOut();
		}
	}
	/// <summary>
	/// Without startup, this logs in and fetches player data before the scene move. With startup,
	/// the move is queued after the scripted tasks.
	/// </summary>
	public void onEndLoading() {
		_centerObj.endBar();
		if(!_isStartUp) {
			TaskQueue loginTaskQ = new TaskQueue();
			loginTaskQ.add(
				new Task(()=>{
					AbstractNetworkApi auth = null;
					auth = new NetworkApiAuthLogin();
					// A failed login connection force-ends the whole main queue, dropping the
					// queued scene move.
					auth.failConnectCallback = new NetworkRequest.FailConnectCallback((NetworkRequest request, NetworkResponse response)=>{
						_taskQ.forceEnd();
					});
					loginTaskQ.add(new NetworkApiTask(auth));
					NetworkApiDataGet dataGet = new NetworkApiDataGet();
					dataGet.addDataType(DataManager.TYPE.PLAYER);
					loginTaskQ.add(new NetworkApiTask(dataGet));
				}
			));
			_taskQ.add(loginTaskQ);
		}			
		_taskQ.add(
			new Task(()=>{
				_scene.moveToNextScene();
			}
		));
	}
	/// <summary>
	/// The change sound plays only when a new message was actually shown.
	/// </summary>
	public void onClickNextWords() {
		if(this.changeWord()) {
			SoundManager sm = SingletonBaseWithGameObject<SoundManager>.getInstance();
			sm.playSE(SoundDef.SE_COMMON.CHANGE);
		}
	}
	public bool selectSkip() {
		// Skipping is allowed only after loading has started and no queued task remains.
		if(!_isEnd || !_taskQ.isEmpty) {
			return false;
		}
		_scene.moveToNextScene();
		return true;
	}
	public void confirmDownload(System.Action yesCB, System.Action noCB) {
		CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
		// Only the button sets this flag, so any other way the dialog ends calls noCB. If the
		// tasks cannot be built, nothing is queued and neither callback runs.
		bool isYes = false;
		param.titleLabel = this.getLocale("DownloadConfirmTitle");
		param.contentLabel = this.getLocale("DownloadConfirmContent");
		param.button.label = this.getLocale("DownloadConfirmRightButton");
		param.button.callback = ()=>{ isYes = true; };
		param.onEnd = ()=>{
			if(isYes) {
				yesCB();
			} else {
				noCB();
			}
		};
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		if(!BootUIUtils.addCommonDialogSingleButtonTasks(tasks, param)) {
			return;
		}
		_taskQ.add(tasks);
	}
	public override void setButtonState(AbstractMasterUIButtonStateBase data) {}
	public override void setButtonSelectionIcon(AbstractMasterUIButtonStateBase data, System.Action<CommonSelectionTargetIcon> onEnd) {}
	/// <summary>
	/// Stores values only; the bar reads them through the getters wired in isLoaded.
	/// </summary>
	public void receiveProgress(int cur, int max, float progress) {
		_cur = cur;
		_max = max;
		_per = progress;
	}
	public override void onCreatedPrefab(AbstractPrefab obj) {
		base.onCreatedPrefab(obj);
		IFirstLoadUIObject iobj = obj as IFirstLoadUIObject;
		if(iobj != null) {
			_uiObjs.Add(iobj);
		}
		// Each as-cast yields null for non-matching types, and the matching initUiObj overload
		// ignores null, so only one slot is filled per prefab.
		this.initUiObj(obj as FirstLoadUICenterObject);
		this.initUiObj(obj as FirstLoadUITopRightObject);
		this.initUiObj(obj as FirstLoadUIBottomObject);
	}
	protected override void Start () {
		base.Start();
		Sys.assert(_preWords != null, "preWords is null.");
		Sys.assert(_postWords != null, "postWords is null.");
		Sys.assert(_bootLocale != null, "bootLoclae is null.");
	}
	protected override void Update () {
		base.Update();
		_taskQ.execute();
	}
	
	/// <summary>
	/// Shows the next message and returns true. Past the end it frames out, bumps _curMsg once more
	/// so the wait tasks see it exceed Length, and returns false. It also returns false when no
	/// word set is active.
	/// </summary>
	private bool changeWord() {
		if(_curWords == null) {
			return false;
		}
		ExRankerFirstLoadWords.Message[] msgs = _curWords.msgs;
		if(_curMsg >= msgs.Length) {
			++_curMsg;
			_bottomObj.frameOut();
			return false;
		}
		ExRankerFirstLoadWords.Message msg = msgs[_curMsg];
		MessageParam param = new MessageParam();
		param.name = msg.name;
		param.faceSpriteName = msg.image;
		param.voice = msg.voice;
		param.contentString = msg.msg;
		_bottomObj.updateMessage(param);
		
		++_curMsg;
		return true;
	}
	/// <summary>
	/// The branch is chosen when the task runs, not when it is queued. In review, or with invites
	/// disabled, login proceeds with an empty code. Otherwise the input dialog appears: empty input
	/// or cancel leads to the confirm dialog, and a code leads to login.
	/// </summary>
	private void addInputInviteCodeTasks(TaskQueue taskQ) {
		TaskQueue inviteCodeTaskQ = new TaskQueue();
		inviteCodeTaskQ.add(new Task(()=>{
			// 該当FWでは「ユーザー招待機能」が実装されているが、AppStore審査に向けてユーザー招待コードの無効化フラグを見るように対応.
			SystemData system = SingletonBase<DataManager>.getInstance().system.getData();
			// In review or with invites disabled, the empty-code login goes into inviteCodeTaskQ,
			// while the dialog callbacks below append to taskQ.
			if(system.inReview || !system.isEnableInvite) {
				// 審査レビュー中 or ユーザー招待コードの無効化フラグがtrueの端末では未入力を強制し通信処理へ移行.
				addLoginConnectionTasks(inviteCodeTaskQ, string.Empty);
			}
			else {
				// 「ユーザー招待コード」入力用のキーボードを表示.
				var param = new InputDialogParam(
					this.getLocale("InputInviteCodeTitle"), 
					this.getLocale("InputInviteCodeContent"), 
					string.Empty, 
					This.INVIDE_CODE_LENGH_MAX, 
					1,
					(inviteCode) => {
						if(string.IsNullOrEmpty(inviteCode)) {
							addEmptyInviteCodeDialogTasks(taskQ);
						} else {
							addLoginConnectionTasks(taskQ, inviteCode);
						}
					},
					() => {
						addEmptyInviteCodeDialogTasks(taskQ);
					}
				);
				inviteCodeTaskQ.add(new GameMainWaitDialogTask(param));
			}
		}));
		taskQ.add(inviteCodeTaskQ);
	}

	/// <summary>
	/// プッシュ通知アクティベート処理追加.
	/// </summary>
	/// <param name="taskQ">Task queue.</param>
	private void addPushNotificationActivateTasks(TaskQueue taskQ) {
		// The notification ID delivered by the activation callback is sent through a separate API
		// request.
		taskQ.add(new Task(()=>{
			SingletonBaseWithGameObject<PushNotificationManager>.getInstance().activation((notificationId) => {
				NetworkApiAuthSetNotificationData apiAuthSetNotificationData = new NetworkApiAuthSetNotificationData(){
					notificationId = notificationId
				};
				apiAuthSetNotificationData.addRequest();
			});
		}));
	}

	/// <summary>
	/// This first waits for master data, then shows the system loading overlay. Next it runs
	/// account creation in tmpTaskQ and hides the overlay. Success and failure callbacks append
	/// further steps.
	/// </summary>
	private void addLoginConnectionTasks(TaskQueue taskQ, string inviteCode) {
		taskQ.add(_scene.getWaitStateTask(TitleStartTask.SEQ.LOAD_MASTER_DATA));
		TaskQueue tmpTaskQ = new TaskQueue();
		NetworkApiAuthCreate auth = new NetworkApiAuthCreate();
		auth.inviteCode = inviteCode;
		// On success, a uuid flush task is appended to tmpTaskQ and finishes when its callback
		// sets isEnd. A success dialog follows only if a code was entered.
		auth.successConnectCallback = (request, response)=>{
			bool isEnd = false;
			tmpTaskQ.add(
				new Task(()=>{
					DataManager dm = SingletonBase<DataManager>.getInstance();
					dm.pushAndFlushUuid(()=>{ 
						dm.uuid.uuid.clearGuid();
						isEnd = true;
					});
				},
				()=>{
					return isEnd ? RESULT.SUCCESS : RESULT.RUNNING;
				}
			));
			if(string.IsNullOrEmpty(inviteCode)) {
				return;
			}
			addSucceedInviteCodeDialogTasks(taskQ);
		};
		// A failed creation sends the user back to invite-code entry.
		auth.failConnectCallback = (request, response)=>{
			addInputInviteCodeTasks(taskQ);
		};
		tmpTaskQ.add(new NetworkApiTask(auth));
		taskQ.add(
			new Task(()=>{
				SingletonBaseWithGameObject<OverlayManager>.getInstance().dispSystemLoading();
			}
		));
		taskQ.add(tmpTaskQ);
		taskQ.add(
			new Task(()=>{
				SingletonBaseWithGameObject<OverlayManager>.getInstance().endSystemLoading();
			}
		));
	}
	/// <summary>
	/// The left button asks for a code again. The right button proceeds to login without one.
	/// </summary>
	private void addEmptyInviteCodeDialogTasks(TaskQueue taskQ) {
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		CommonDialogDoubleButtonParam param = new CommonDialogDoubleButtonParam();
		param.titleLabel = this.getLocale("EmptyInviteCodeTitle");
		param.contentLabel = this.getLocale("EmptyInviteCodeContent");
		param.leftButton.label = this.getLocale("EmptyInviteCodeLeftButton");
		param.leftButton.callback = ()=>{ 
			addInputInviteCodeTasks(taskQ);
		};
		param.rightButton.label = this.getLocale("EmptyInviteCodeRightButton");
		param.rightButton.callback = ()=>{
			addLoginConnectionTasks(taskQ, string.Empty);
		};
		BootUIUtils.addCommonDialogDoubleButtonTasks(tasks, param);
		taskQ.add(tasks);
	}
	private void addInvalidInviteCodeDialogTasks(TaskQueue taskQ) {
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
		param.titleLabel = this.getLocale("InvalidInviteCodeTitle");
		param.contentLabel = this.getLocale("InvalidInviteCodeContent");
		param.button.label = this.getLocale("InvalidInviteCodeButton");
		BootUIUtils.addCommonDialogSingleButtonTasks(tasks, param);
		taskQ.add(tasks);
	}
	private void addSucceedInviteCodeDialogTasks(TaskQueue taskQ) {
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();
		param.titleLabel = this.getLocale("ScceedInviteCodeTitle");
		param.contentLabel = this.getLocale("ScceedInviteCodeContent");
		param.button.label = this.getLocale("ScceedInviteCodeButton");
		BootUIUtils.addCommonDialogSingleButtonTasks(tasks, param);
		taskQ.add(tasks);
	}
	/// <summary>
	/// Scans the rows linearly for a first column equal to key and returns the second column.
	/// Unknown keys give an empty string.
	/// </summary>
	private string getLocale(string key) {
		foreach(CSVObj.Row row in _bootLocale.rows) {
			if(row.values[0] == key) {
				return row.values[1];
			}
		}
		return string.Empty;
	}
	private GameObject getDialogPrefab(string prefabName) {
		// Asserts the name is registered, then returns the prefab already loaded behind its
		// handle.
		Sys.assert(_dialogHdls.ContainsKey(prefabName), "not found dialog. " + prefabName);
		return SingletonBaseWithGameObject<ResourceManager>.getInstance().getResource<GameObject>(_dialogHdls[prefabName]);
	}
	/// <summary>
	/// A null argument means the created prefab was a different type, so any reference already
	/// stored is kept.
	/// </summary>
	private void initUiObj(FirstLoadUICenterObject centerObj) {
		if(centerObj == null) {
			return;
		}
		_centerObj = centerObj;
	}
	private void initUiObj(FirstLoadUITopRightObject topRightObj) {
		if(topRightObj == null) {
			return;
		}
		_topRightObj = topRightObj;
	}
	private void initUiObj(FirstLoadUIBottomObject bottomObj) {
		if(bottomObj == null) {
			return;
		}
		_bottomObj = bottomObj;
	}
}
