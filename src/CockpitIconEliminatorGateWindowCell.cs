/*
 * One gate-window popup cell that shows one of two layouts. The first is a single character's
 * achievement: name, level, class, grade, damage total and an avatar icon loaded asynchronously.
 * The second is a summary comment with participant count, kills and total damage dealt to the
 * eliminator. The owner calls setData to choose and fill the layout, then startDisp, which marks
 * the cell busy and queues the start tween; the end-tween handler added in Start marks it finished
 * again. Both methods add to the same task queue, which Update runs every frame, so the tween task
 * is queued after any icon-loading task from the same setData.
 */
using UnityEngine;

/// <summary>
/// エリミネーターゲートウィンドウのセル
/// </summary>
public class CockpitIconEliminatorGateWindowCell : MonoBehaviour {

	#region 定義
	//=======================================
	// 内部定義
	//=======================================
	//! データ
	public class Data
	{
		//====================
		// フィールド
		//====================
		private SubMission.CharacterAchieve _charaAchive;						//!< キャラ達成状況
		/// <summary>
		/// Defaults to the achievement layout; the owner sets it per popup.
		/// </summary>
		private bool						_isAchive = true;					//!< 成果表示か否か
		//！サブミッション
		private SubMission _subMission;
		//！エリミネーター
		private Eliminator _eliminator;
		//====================
		// プロパティ
		//====================
		public Eliminator eliminator{ set{ _eliminator = value; } get{ return _eliminator; }}
		/// <summary>
		/// The achievement is fixed at construction; the remaining fields are filled in by the
		/// owner after creating the object.
		/// </summary>
		public SubMission.CharacterAchieve charaAchive{ get{ return _charaAchive; }}
		public SubMission subMission{ set{ _subMission = value; } get{ return _subMission; }}
		public bool isAchive{ set{ _isAchive = value; } get{ return _isAchive; } }
		//====================
		// 関数
		//====================
		public Data(SubMission.CharacterAchieve charaAchive)
		{
			_charaAchive = charaAchive;
		}
	}
	#endregion

	#region フィールド
	//=======================================
	// [Unity]フィールド
	//=======================================
	[SerializeField] GameObject _rootObject = null;				//!< ルートオブジェクト
	[SerializeField] GameObject _achiveParent = null;			//!< 戦果のみを表示するオブジェクト
	[SerializeField] TweenersPlayer _player = null;				//!< プレイヤー
	[SerializeField] UILabel _level = null;						//!< レベル
	[SerializeField] UILabel _name = null;						//!< キャラ名
	[SerializeField] UITexture _charaIcon = null;				//!< キャラアイコン
	[SerializeField] ClassImage _classIcon = null;				//!< クラスアイコン
	[SerializeField] GameObject _gradeParent = null;			//!< クラスグレードの親オブジェクト
	[SerializeField] CommonLoading _loadingIcon = null;			//!< ローディング
	[SerializeField] UILabel _className = null;					//!< クラス名
	[SerializeField] UILabel _damage = null;					//!< 戦果
	/// <summary>
	/// Its depth is passed to the grade prefab setup so that the grade icon is layered relative to
	/// this widget.
	/// </summary>
	[SerializeField] UIWidget _getDepthWidget = null;			//!< depthを取得するウィジェット
	[SerializeField] RankingGradeIcon.DISP_TYPE _iconDispType = RankingGradeIcon.DISP_TYPE.NORMAL;
																//!< 表示形式
	Data _data;													//!< データ
	[SerializeField] GameObject _commentParent = null;			//!< コメントのみを表示するオブジェクト
	[SerializeField] UILabel _participantCount = null;			//!< 参加プレイヤー人数
	[SerializeField] UILabel _killNum = null;					//!< 討伐数
	[SerializeField] UILabel _totalDamage = null;				//!< 与えたダメージ
	/// <summary>
	/// Starts true so that a newly created cell is available to the owner's random selection
	/// straight away.
	/// </summary>
	private bool _isEnd = true;									//!< 終了フラグ
	TaskQueue _taskQ = new TaskQueue();							//!< タスクキュー
	#endregion

	//===========================================================================
	// プロパティ
	//===========================================================================
	public bool isEnd{ get{ return _isEnd; } }

	//===========================================================================
	// 関数
	//===========================================================================
	//--------------------------------------------------
	/**
	 * データをセットする.
	 * @attention パフォーマンスを考慮して、pngの取得などは処理順番依存になっているため、退避すること
	 */
	//--------------------------------------------------
	public void setData(Data data)
	{

		//--------------------------------------------------
		// データ保管
		//--------------------------------------------------
		_data = data;

		//--------------------------------------------------
		// 表示オブジェクト切り替え
		//--------------------------------------------------
		ctlDispParentObj(_data.isAchive);
		//出し分け
		if(!_data.isAchive)
		{
			// The comment layout needs only the sub-mission and eliminator carried in the data, so
			// the character lookup and icon load below are skipped.
			setComment();
			return;//早期リターン
		}

		PlayerDriver player = SingletonBase<DataManager>.getInstance().player;
		// Looks up the player by the achievement's character code, then the character within it by
		// the same code.
		AbstractCharacter character = player.get(_data.charaAchive.characterCode)
		                                   .findCharacterByCode(_data.charaAchive.characterCode);

		//--------------------------------------------------
		// データセット
		//--------------------------------------------------
		//名前
		_name.text = character.name;

		//レベル
		_level.text = character.level.ToString();

		//クラスアイコン
		_classIcon.set(character.avatar.classInfo);

		//クラスグレード
		UIClassGrade.setGradePrefab(_gradeParent.transform, character.avatar.classInfo.grade, _iconDispType, _getDepthWidget.depth);
		//クラス名
		_className.text = character.avatar.classInfo.name;
		//戦果
		_damage.text = _data.charaAchive.total.ToString();

		//キャラアイコン
		bool onLoaded = false;
		// A two-part task: the first action requests the avatar texture, and the second is polled
		// and reports ACTIVE until the load callback has run.
		_taskQ.add(
			new Task(
				() =>
				{
					AvatarIconManager avIMgr = SingletonBaseWithGameObject<AvatarIconManager>.getInstance();
					avIMgr.create(character, (Texture tex) =>
							 {
							 	_charaIcon.mainTexture = tex;
								// onLoaded is a local captured by both lambdas, so each setData
								// call tracks its own load apart from earlier ones.
								onLoaded = true;
							 }
					);
				},
				() =>
				{
					if(onLoaded)
					{
						return TaskSystem.RESULT.COMPLETE;
					}
					else
					{
						return TaskSystem.RESULT.ACTIVE;
					}
				}
			));
	}

	//--------------------------------------------------
	/**
	 * ゲートウィンドウオブジェクトのアクティブを切り替える.
	 */
	//--------------------------------------------------
	public void setRootActive(bool isActive)
	{
		_rootObject.SetActive(isActive);
	}
	//--------------------------------------------------
	/**
	 * ゲートウィンドウの表示を開始する.
	 */
	//--------------------------------------------------
	public void startDisp()
	{
		//表示中にしておく
		_isEnd = false;
		//タスクキュー
		_taskQ.add(
			new Task(
				//表示
				() =>
				{
					// The busy flag was already cleared before this task runs, so the owner cannot
					// pick this cell again while the task waits in the queue.
					_player.playStartTweenerList();
				}
				//終了判定はTweenerの終了時に行えるので、処理記述なし
			)
		);
	}
	//--------------------------------------------------
	// [Unity]イベント関数
	//--------------------------------------------------
	void Start()
	{
		Sys.assert(_level != null,"level is null.");
		Sys.assert(_name != null,"name is null.");
		Sys.assert(_charaIcon != null,"charaIcon is null.");
		Sys.assert(_classIcon != null,"classIcon Icon is null.");
		Sys.assert(_gradeParent != null,"gradeParent is null.");
		Sys.assert(_loadingIcon != null,"loadingIcon is null.");
		//-------------------------------------------
		//表示の最後にイベントを仕込む
		//-------------------------------------------
		_player.onEndTweenerFinished.Add(
			new EventDelegate(()=>{_isEnd = true;}));
	}

	void Update()
	{
		//--------------------------------------------------
		// 各タスクの実行
		//--------------------------------------------------
		_taskQ.execute();
	}


	private void setComment()
	{
		MasterLocaleDriver locale = SingletonBase<DataManager>.getInstance().masterLocale;
		_participantCount.text 	= UIFormat.replaceCount(locale.get(LocaleDef.ELIMINATOR.GATE_INFO_PARTICIPANT_NUM).msg,
													   _data.subMission.participantCount);
		// The kill count comes from the eliminator carried in the data, not from the sub-mission.
		_killNum.text			= UIFormat.replaceCount(locale.get(LocaleDef.ELIMINATOR.GATE_INFO_KILL_NUM).msg,
													   _data.eliminator.killedNum);
		// Damage dealt is derived as max HP minus current HP; e.g. 10000 max with 2500 left shows
		// 7500.
		_totalDamage.text		= UIFormat.replaceCount(locale.get(LocaleDef.ELIMINATOR.GATE_INFO_TOTAL_DAMAGE).msg,
													   _data.eliminator.hpMax - _data.eliminator.hp);
	}


	//====================
	// 内部関数
	//====================
	/// <summary>
	/// 親オブジェクトの表示切り替え
	/// </summary>
	/// <param name="isAchive">戦果か否か</param>
	private void ctlDispParentObj(bool isAchive)
	{
		// The two layouts exclude each other: exactly one parent is active after this call.
		_achiveParent.SetActive(isAchive);
		_commentParent.SetActive(!isAchive);
	}

	/// <summary>
	///	アニメーションの終了時に呼ばれるデリゲート.
	/// </summary>
	private void endDelegate()
	{
		_rootObject.SetActive(false);
		_isEnd = true;
	}

}
