/*
 * Drives a cockpit side panel that shows either a list of nearby real players or the details of
 * the current mission, with changeList making exactly one of the two scroll views active.
 * updateRealPCList rebuilds the player list from the playing dungeon floor and reuses a cached
 * texture per character when class type and grade are unchanged. updateMissionList destroys the
 * previous mission cells and instantiates new ones, stacking each below the last through
 * setPrefabScrollView's running offset. The _isClear flag is set by updateRealPCList and reset
 * only by clearRealPCList, and both update methods return early while it is set. Setting _finished
 * to 1 makes LateUpdate refresh the active view one LateUpdate later.
 */
using System;
using System.Runtime;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// @file CockpitRealPlayerListController.cs
///
/// <summary>
///	パネルのオープン/クローズのモーション制御
/// </summary>

public class CockpitRealPlayerListController : AbstractPrefab, IGameMainCockpitPrefab
{ 
	#region variables

	/// <summary>
	/// Shows how many real players the last list update displayed; written only by setRankersCount.
	/// </summary>
	[SerializeField] private UILabel _rankersLabel;
	[SerializeField] private SavingObjectScrollView _scrollview;
	[SerializeField] private TweenersPlayer _windowPreOpenCloseTp;
	[SerializeField] private TweenersPlayer _windowOpenCloseTP;
	[SerializeField] private TweenersPlayer _openButtonTP;
	[SerializeField] private TweenPositionCustom _frameOutTweenPos;
	[SerializeField] private TweenPositionCustom _holdTweenPos;
	[SerializeField] private UIButtonCustom _openButton;
	/// <summary>
	/// Vertical cell count handed to the player scroll view's init in Start, cast to uint.
	/// </summary>
	[SerializeField] private int _cellCountV = 3;
	/// <summary>
	/// Every player cell is added with the offset (0, -_cellOffset), which is (0, -140) with the
	/// default value.
	/// </summary>
	[SerializeField] private float _cellOffset = 140;
	[SerializeField] private CockpitRealPlayerCell _cellPrefab;

	/// <summary>
	/// Mission cells are parented directly under this view and positioned by hand in
	/// setPrefabScrollView.
	/// </summary>
	[SerializeField] private UIScrollView _missionScrollView;
	[SerializeField] private UIButtonCustom _missionOpenButton;
	[SerializeField] private TweenersPlayer _missionOpenButtonAlpTP;
	[SerializeField] private GameObject _missionDataCellAnalyzePrefab;
	[SerializeField] private GameObject _missionDataCellPrefab;
	[SerializeField] private GameObject _missionClearCellPrefab;
	[SerializeField] private GameObject _missionBonusCellPrefab;
	[SerializeField] private GameObject _missionConditionCellPrefab;
	[SerializeField] private UISprite _missionTextSprite;
	[SerializeField] private UISprite _gearSprite;                   
	/// <summary>
	/// The gear sprite gets this tint when the mission button is enabled and _gearIconDisable when
	/// it is not.
	/// </summary>
	[SerializeField] private Color _gearIconEnable = Color.white;                   
	[SerializeField] private Color _gearIconDisable = Color.gray;
	[SerializeField] private float _changeListInterval = 0.25f; // 出現してから左右のリストを更新するまで

	/// <summary>
	/// Sub-mission that updateMissionList looked up last; createMissionData reads its type to
	/// choose a prefab.
	/// </summary>
	private SubMission _submission = null;

	/// <summary>
	/// Toggled by switchOpen and forced back to false by frameOut and initPrevFrameIn.
	/// </summary>
	private bool _opened = false;
	/// <summary>
	/// True after updateRealPCList has run; blocks updateRealPCList and updateMissionList until
	/// clearRealPCList resets it.
	/// </summary>
	private bool _isClear = false;
	/// <summary>
	/// Deferred-refresh counter: 0 idle, 1 requested, 2 refresh on the next LateUpdate.
	/// </summary>
	private uint _finished = 0;

	/// <summary>
	/// Selects which of the two scroll views is active and how scrollViewRefresh refreshes it.
	/// </summary>
	public enum RIGHT_LIST_VIEW_MODE
	{
		REALPC_LIST,
		MISSION_LIST
	}
	private RIGHT_LIST_VIEW_MODE _viewMode = RIGHT_LIST_VIEW_MODE.REALPC_LIST;

	private CockpitRealPlayerListControllerParam _param;
	/// <summary>
	/// Mission cells created by setPrefabScrollView; each updateMissionList destroys all of them
	/// before building new ones.
	/// </summary>
	private List<GameObject> _goList = new List<GameObject>();
	/// <summary>
	/// Keyed by characterCode, holding the Data built for that character so its texture can be
	/// reused; entries are only added or replaced here.
	/// </summary>
	private Hashtable _rpcList = new Hashtable();
	private const float BASE_ROTATE = 270;
	/// <summary>
	/// The mission text sprite name is this prefix, with MISSION_TEXT_SPRITE_SURFIX appended when
	/// the button is disabled.
	/// </summary>
	public const string MISSION_TEXT_SPRITE_PREFIX = "omega_text_frame_mission";
	public const string MISSION_TEXT_SPRITE_SURFIX = "_disable";
	#endregion
	#region properties
	public bool opened
	{
		get { return _opened; }
		set { _opened = value; }
	}

	public float changeListInterval { get { return _changeListInterval ; } }

	/// <summary>
	/// Builds a new array on every read, pairing the REAL_PC_LIST state with _openButton and the
	/// MISSION state with _missionOpenButton.
	/// </summary>
	public GameMainCockpit.Button[] gameMainCockpitButtons
	{
		get
		{
			return new GameMainCockpit.Button[]
			{
				new GameMainCockpit.Button(
					MasterGameMainCockpitUIButtonState.BUTTON.REAL_PC_LIST,
					_openButton
				),
				new GameMainCockpit.Button(
					MasterGameMainCockpitUIButtonState.BUTTON.MISSION,
					_missionOpenButton
				),
			};
		}
	}
	#endregion

	#region public func
	public void onClickOpenRealPcList()
	{
		// The lambda returns null when _param or its cockpit is missing, and otherwise returns
		// what the cockpit's openRealPCList returns.
		UIInteractionUtils.clickSwitchButtonProc(
			() => { return ( _param == null ) ? null : ( _param.cockpit == null ) ? null : _param.cockpit.openRealPCList(); },
			null, null, null,
			SoundDef.SE_COMMON.UI_CLICK_ICON,
			SoundDef.SE_COMMON.UI_CLOSE,
			SoundDef.SE_COMMON.CANT_ICON_SELECT
		);
	}

	public void onClickMissionList()
	{
		UIInteractionUtils.clickSwitchButtonProc(
			() => { return ( _param == null ) ? null : ( _param.cockpit == null ) ? null : _param.cockpit.openMissionList(); },
			null, null, null,
			SoundDef.SE_COMMON.UI_CLICK_ICON,
			SoundDef.SE_COMMON.UI_CLOSE,
			SoundDef.SE_COMMON.CANT_ICON_SELECT
		);
	}

	/// <summary>
	/// Plays only the pre-open tweens; it does not change _opened.
	/// </summary>
	public void frameIn()
	{
		_windowPreOpenCloseTp.playStartTweenerList();
	}

	public void frameOut()
	{
		// Closing the frame also marks the small window as closed, so the next switchOpen opens
		// it.
		_windowPreOpenCloseTp.playEndTweenerList();
		_opened = false;
	}
	
	// 情報が更新されたらリストを更新する
	public void updateRealPCList()
	{
		// 近くの冒険者
		{
			// クリア除外
			if( _isClear ) { return; }

			// The flag is set before the list is built, so further calls do nothing until
			// clearRealPCList, and updateMissionList is blocked as well.
			_isClear = true;
			// 近くの冒険者リストが出ていなかったら、強制的に切り替える
			if(! _scrollview.gameObject.activeSelf) { changeList(RIGHT_LIST_VIEW_MODE.REALPC_LIST); }

			var floor = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().getPlayingDungeonFloor();
			var realList = floor.dispRealPCList;
		
			// Each cell's Data carries this callback, which repositions the scroll view when
			// invoked.
			var callback = new System.Action(() => { _scrollview.reposition(); });
			_scrollview.clear();
			foreach( var v in realList )
			{
				// もし過去にデータを内包ずみならテクスチャを取得する
				CockpitRealPlayerCell.Data realplayer = null;
				// Example: a character already cached with the same class type and grade gets a
				// new Data holding the cached texture, and the cache entry is left as it was; if
				// the type or grade changed, or the character is new, the Data starts with no
				// texture and replaces the cache entry.
				if( _rpcList.ContainsKey( v.Value.characterCode ) )
				{
					// 職業 or グレードが変わっていたら
					var cell = _rpcList[v.Value.characterCode] as CockpitRealPlayerCell.Data;
					if(
						cell.rPlayer.avatar.classInfo.type == v.Value.avatar.classInfo.type &&
						cell.rPlayer.avatar.classInfo.grade == v.Value.avatar.classInfo.grade
					)
					{
						realplayer = new CockpitRealPlayerCell.Data( v.Key, v.Value, callback, cell.texture );
					}
					else
					{
						realplayer = new CockpitRealPlayerCell.Data( v.Key, v.Value, callback, null );
						_rpcList[v.Value.characterCode] = realplayer;
					}
				}
				else
				{
					realplayer = new CockpitRealPlayerCell.Data( v.Key, v.Value, callback, null );
					_rpcList[v.Value.characterCode] = realplayer;
				}

				_scrollview.addData( realplayer, new Vector2(0, -_cellOffset) );
			}
			// The view is repositioned, reset and refreshed right after filling; _finished then
			// asks for one more refresh later.
			_scrollview.reposition();
			_scrollview.resetPosition();
			_scrollview.refresh();
			// LateUpdate moves this to 2, and the following LateUpdate calls scrollViewRefresh.
			_finished = 1;
		
			// The label counts every entry in the floor's dispRealPCList.
			setRankersCount( realList.Count );
		}
	}
	
	// クエストリストを更新する
	public void updateMissionList()
	{
		// Shares the real-player flag, so the mission list is rebuilt only while _isClear is
		// false.
		if( _isClear ) { return; }

		var player = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		var mission = player.getPlayingDungeon().getCurrentMission();
		// Without a mission, or with a processing mission uid of 0, it returns early and the cells
		// already shown stay in place.
		if( mission == null ) { return; }
		if( player.playerDungeon.processingMissionUid == 0u ) { return; }

		_submission = mission.getCurrentSubMission();
		Sys.assert( _submission != null, "SubMission is not found." );

		var pd = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon;
		var dm = SingletonBase<DataManager>.getInstance();
		var detail = dm.masterMission.getSubMission( mission.m.missionId, _submission.m.subMissionId );
		var localeDriver = dm.masterLocale;

		// Old cells are destroyed before rebuilding so that repeated updates do not stack
		// duplicates.
		foreach( var go in _goList )
		{
			Destroy( go.gameObject );
		}
		_goList.Clear();
		
		// 初期オフセット設定
		var offset = new Vector2( 0.0f, _missionScrollView.panel.height * 0.5f - _missionScrollView.panel.clipSoftness.y );

		// コレクトクエスト or スレイクエスト
		offset = createMissionData( offset );

		// クリアクエスト
		offset = createMissionCommonLabelCell( offset, _missionClearCellPrefab, _submission.m.desc );

		// 成功条件
		offset = createMissionCommonLabelCell( offset, _missionConditionCellPrefab, UIFormat.replaceCount(localeDriver.get( LocaleDef.ELIMINATOR.encounter_successcondition_text ).msg, pd.encounterSubMissionRewardValue ) );
		
		// 報酬
		var missionCount = pd.encounterSubMissionRewardValue;	// 交戦したクエスト数
		// The reward detail comes from the master sub-mission's rewardDetailId and is read as five
		// parallel tiers of reward id and threshold value.
		var rewardDetail = dm.masterMission.getMissionRewardDetail( detail.rewardDetailId );
		int targetCount = 0; // 今の報酬の目標カウント
		// Indexes 0 to 4 are read directly, so rewardIds and values need at least five entries.
		for( uint i = 0u; i < 5u; ++i )
		{
			uint reward = rewardDetail.rewardIds[i];
			uint value	= rewardDetail.values[i];
			uint nextValue = 0u;
			// On the last index, nextValue stays 0, so that tier has no upper bound.
			if( rewardDetail.values.Length > ( i + 1u ) )
			{
				nextValue = rewardDetail.values[i + 1];
			}
			bool isCurrent = false;
			// A tier is current when missionCount falls in [value, nextValue). Example: values 1,
			// 3, 5, 0, 0 and a count of 4 make tier 1 current, because 3 <= 4 < 5.
			if( nextValue == 0u )
			{
				isCurrent = value <= missionCount;
			}
			else
			{
				isCurrent = value <= missionCount && missionCount < nextValue;
			}
			// A reward id of 0 adds no cells for that tier.
			if( reward != 0u )
			{
				MasterMissionReward rewardInfo = dm.masterMission.getMissionReward( reward );
				// Reads at most five entries and stops at the first one whose type is NONE and
				// whose id and count are both 0.
				for( uint a = 0; a < 5u; a++ )
				{
					if( rewardInfo.rewardTypes[a] == (int)Treasure.TYPE.NONE &&
						rewardInfo.rewardIds[a] == 0u &&
						rewardInfo.rewardCounts[a] == 0u )
					{
						break;
					}
					var content = Treasure.getTreasureContent( rewardInfo.rewardTypes[a], rewardInfo.rewardIds[a] );
					var data = new MissionDialogBonusCell.Data( rewardInfo.rewardIds[a], rewardInfo.rewardCounts[a], content, value );
					// Each reward item becomes one bonus cell placed under the previous cell, and
					// all items in a tier share that tier's isCurrent.
					offset = createMissionReward( offset, data, isCurrent );
					targetCount++;
				}
			}

		}
	}
	
	/// <summary>
	/// Resetting the flag allows the next updateRealPCList or updateMissionList to run.
	/// </summary>
	public void clearRealPCList() { _isClear = false; }
	#endregion

	#region Animation Events
	/// <summary>
	/// Frame-in and frame-out both leave the window closed and the frame-out tween set to start
	/// from the hold position's end.
	/// </summary>
	public void frameInCallback() 
	{
		initPrevFrameIn();
	}

	public void frameoutCallback() 
	{
		initPrevFrameIn();
	}

	/// <summary>
	/// Flips the small window's state and returns the new state. Opening plays the window start
	/// tweens and the button end tweens, and sets the frame-out tween to start from
	/// _holdTweenPos.from. Closing does the reverse and starts it from _holdTweenPos.to.
	/// </summary>
	public bool switchOpen()
	{
		if ( _opened ) 
		{
			_windowOpenCloseTP.playEndTweenerList(); 
			_openButtonTP.playStartTweenerList();
			_frameOutTweenPos.from = _holdTweenPos.to;
		}
		else
		{	
			// 小窓 OPEN
			_windowOpenCloseTP.playStartTweenerList();
			_openButtonTP.playEndTweenerList();
			_frameOutTweenPos.from = _holdTweenPos.from;
		}
		_opened = !_opened;
		return _opened;
	}	
	/// <summary>
	/// Given to every player cell in Start; forwarding needs _param, so setParam must have received
	/// a valid param first.
	/// </summary>
	public bool onSelectCell( RealPlayerCharacter realChara )
	{
		Sys.assert( realChara != null, "RealChara is none.");
		return _param.scene.onClickRealPCCell( realChara );
	}

	/// <summary>
	/// True while the window's open tween list has not finished.
	/// </summary>
	public bool isStartFramin() { return !_windowOpenCloseTP.isStartTweenerListEnded(); }

	/// <summary>
	/// Applies to every player cell object the scroll view currently holds.
	/// </summary>
	public void setCellsCollider( bool enable ){
		var cells = _scrollview.getObjs<CockpitRealPlayerCell.Data,CockpitRealPlayerCell>();
		foreach( var v in cells )
		{
			v.setboxColliderEnable(enable);
		}
	}

	public void changeList( RIGHT_LIST_VIEW_MODE viewMode ){
		// The two views are set as complements, so exactly one is active after the call.
		_scrollview.gameObject.SetActive( viewMode == RIGHT_LIST_VIEW_MODE.REALPC_LIST );
		_missionScrollView.gameObject.SetActive( viewMode != RIGHT_LIST_VIEW_MODE.REALPC_LIST );
		_viewMode = viewMode;
	}

	/// <summary>
	/// The mission button is enabled only when a mission exists, the dungeon is not a hero dungeon,
	/// a mission uid is processing, and no non-family eliminator is in NOTICE form.
	/// </summary>
	public void missionDataOpenButtonCtl(){
		var player = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		var mission = player.getPlayingDungeon().getCurrentMission();
		bool enable = mission != null && !SingletonBase<DataManager>.getInstance().masterDungeonRequire.isHeroDungeon(player.dungeon.dungeonId);
		if( enable ) { enable = player.playerDungeon.processingMissionUid != 0;}

		var eli = _param.scene.unitCtrl.eliCtrl.getAllEliminators();
		foreach( var v in eli.Values ){
			// A single matching eliminator disables the button, whatever the earlier checks
			// decided.
			if( !v.data.isFamily && v.data.form == Eliminator.FORM.NOTICE ) { enable = false; }
		}

		_missionOpenButton.enabled = enable;

		// ボタンの表示を制御
		var fileName = MISSION_TEXT_SPRITE_PREFIX;
		// When disabled, the sprite name becomes "omega_text_frame_mission_disable".
		fileName += ( enable ? string.Empty : MISSION_TEXT_SPRITE_SURFIX );
		_missionTextSprite.spriteName = fileName;
		_gearSprite.color = enable ? _gearIconEnable : _gearIconDisable;

		// ボタンのそのものの表示を制御
		_missionOpenButtonAlpTP.gameObject.SetActive( enable );
		// The alpha tween object is activated or deactivated first, and then its start or end
		// tween list is played.
		if( enable ) { _missionOpenButtonAlpTP.playStartTweenerList(); }
		else { _missionOpenButtonAlpTP.playEndTweenerList(); }
	}
	#endregion
	
	#region from AbstractPrefab
	/// <summary>
	/// Any param of another type is ignored and leaves _param unchanged.
	/// </summary>
	public override void setParam( AbstractPrefabParam prefabParam )
	{
		var param = prefabParam as CockpitRealPlayerListControllerParam;

		if( param == null ) { return; }

		_param = param;
		
		// 親基準で位置を移動させる.
		this.transform.localPosition = param.localPosition;
	}
	#endregion
	#region Monobehaviour
	/// <summary>
	/// Asserts the serialized references, then sets up the player scroll view so that every cell
	/// reports clicks through onSelectCell.
	/// </summary>
	private void Start ()
	{
		Sys.assert( _rankersLabel != null, "Rankers Label is null.");
		Sys.assert( _scrollview != null, "ScrollView is null.");
		Sys.assert( _windowPreOpenCloseTp != null, "windowPreOpenCloseTp is null.");
		Sys.assert( _windowOpenCloseTP != null, "WindowTP is null.");
		Sys.assert( _openButtonTP != null, "openButtonTP is null.");
		Sys.assert( _cellPrefab != null, "cellPrefab is null.");
		Sys.assert( _frameOutTweenPos != null, "frameOutTweenPos is null.");
		Sys.assert( _holdTweenPos != null, "holdTweenPos is null.");
		Sys.assert( _missionScrollView != null, "missionScrollView is null.");
		Sys.assert( _missionOpenButton != null, "missionOpenButton is null.");
		Sys.assert( _missionOpenButtonAlpTP != null, "missionOpenButtonAlpTP is null.");
		Sys.assert( _missionDataCellAnalyzePrefab != null, "missionDataCellAnalyzePrefab is null.");
		Sys.assert( _missionDataCellPrefab != null, "missionDataCellPrefab is null.");
		Sys.assert( _missionClearCellPrefab != null, "missionClearCellPrefab is null.");
		Sys.assert( _missionBonusCellPrefab != null, "missionBonusCellPrefab is null.");
		Sys.assert( _missionTextSprite != null, "missionTextSprite is null.");
		Sys.assert( _gearSprite != null, "gearSprite is null.");

		_scrollview.init<CockpitRealPlayerCell.Data,CockpitRealPlayerCell>( _cellPrefab.gameObject, (uint)_cellCountV ,1, UIScrollView.Movement.Vertical, (cell,i)=>{
			cell.init( onSelectCell );
		},true);
		// When the open tween finishes, it requests the same deferred refresh that a list update
		// requests.
		_windowOpenCloseTP.onStartTweenerFinished.Add(
			new EventDelegate(()=>{_finished=1;})
		);
	}

	/// <summary>
	/// The refresh is delayed by one LateUpdate after _finished is set, using the 1 to 2 to 0
	/// steps.
	/// </summary>
	void LateUpdate()
	{
		switch( _finished )
		{
		case 1:
			_finished++;
			break;
		case 2:
			scrollViewRefresh();
			_finished = 0;
			break;
		}
	}
	#endregion

	#region private func
	// リストの数変更
	private void setRankersCount( int count ) { _rankersLabel.text = count.ToString(); }

	// スクロールビューをリフレッシュする
	private void scrollViewRefresh()
	{
		// The player view is refreshed directly, while the mission view only has its panel marked
		// dirty.
		switch( _viewMode )
		{
		case RIGHT_LIST_VIEW_MODE.REALPC_LIST:
			_scrollview.refresh();
			break;
		case RIGHT_LIST_VIEW_MODE.MISSION_LIST:
			_missionScrollView.panel.SetDirty();
			break;
		}
				
	}

	private void initPrevFrameIn()
	{
		// ボタンの点灯を調整
		var rt = _openButton.transform.rotation;
		rt.z = BASE_ROTATE;
		// Leaves the same tween start and closed state as the closing branch of switchOpen.
		_frameOutTweenPos.from = _holdTweenPos.to;
		_opened = false;
	}


	/// <summary>
	/// A COLLECT sub-mission uses the analyze prefab and MissionDataCellAnalyze; any other type
	/// uses MissionDataCell. It returns the offset below the new cell.
	/// </summary>
	private Vector2 createMissionData( Vector2 offset )
	{
		// 初期オフセット設定
		var nextOffset = new Vector2( 0.0f, 0.0f );

		// ミッション情報そのもの
		var go = setPrefabScrollView
		(
			out nextOffset,
			offset,
			( _submission.m.type == MasterSubMission.TYPE.COLLECT ) ?
			_missionDataCellAnalyzePrefab.gameObject : // 解析ミッション
			_missionDataCellPrefab                     // 通常ミッション
		);
		if( _submission.m.type == MasterSubMission.TYPE.COLLECT )
		{
			var cell = go.GetComponent< MissionDataCellAnalyze >();
			cell.init( _submission );
		}
		else
		{
			var cell = go.GetComponent< MissionDataCell >();
			cell.init( _submission );
		}
		return nextOffset;
	}

	private Vector2 createMissionReward( Vector2 offset, MissionDialogBonusCell.Data data, bool curReward )
	{
		// 初期オフセット設定
		var nextOffset = new Vector2( 0.0f, 0.0f );

		// 報酬
		var go = setPrefabScrollView
		(
			out nextOffset,
			offset,
			_missionBonusCellPrefab.gameObject
		);
		var cell = go.GetComponent< MissionListBonusCell >();
		// curReward is set before setData.
		cell.curReward = curReward;
		cell.setData( data );
		return nextOffset;
	}

	/// <summary>
	/// Creates one text cell from the given prefab and returns the offset just below it.
	/// </summary>
	private Vector2 createMissionCommonLabelCell( Vector2 offset, GameObject prefab, string labelText )
	{
		// 初期オフセット設定
		var nextOffset = new Vector2( 0.0f, 0.0f );

		var go = setPrefabScrollView
		(
			out nextOffset,
			offset,
			prefab.gameObject
		);
		var cell = go.GetComponent< MissionCommonLabelCell >();
		cell.init( labelText );
		return nextOffset;
	}

	/// 疑似スクロールビュー
	private GameObject setPrefabScrollView( out Vector2 outOffset, Vector2 inOffset, GameObject prefab )
	{
		// The running offset marks the top edge of the next cell.
		outOffset = inOffset;
		var go = Instantiate( prefab .gameObject ) as GameObject;
		_goList.Add(go);
		go.SetActive( true );
		go.transform.SetParent( _missionScrollView.transform, false );
		go.transform.localPosition = outOffset;
		var collider = go.GetComponent< BoxCollider >();
		// Each prefab needs a BoxCollider. Example: an offset y of 200 and a collider height of 80
		// put the cell centre at 160 and the next offset at 120.
		go.transform.SetLocalPosY( go.transform.localPosition.y - ( collider.size.y * 0.5f ) );
		outOffset.y -= collider.size.y;
		return go;
	}
	#endregion
}
