/*
 * Handles taps, swipes and long presses on one battle hand card, and cycles its tolerance badge. A
 * tap branches on card type: formation cards call formationEvent and usable skill cards call
 * clickEvent. Usable burst cards slide out and enable dragging; onTrigger then polls each frame
 * until the finger lifts and turns the vertical travel into a burst, a description or a slide
 * back. A burst runs as one task that shows the screen mask, plays the burst tweens and raises
 * burstEvent. It then reloads this slot from the player's hand and plays the frame-in tween.
 * Tolerances are shown one at a time by a self-renewing task chain that Update executes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleHandCard : AbstractHandCard {
		//===================================================================================
		// 定数
		//===================================================================================

		// 手札カードをスワイプしきったと判断する距離 [ピクセル]
		private const float GESTURE_OPERATION_THRESHOLD = 0.5f;
		
		// 手札カード押下とバースト使用を区別する距離 [ピクセル]
		private const float BURST_CLICK_GESTURE_THRESHOLD = 0.01f;
		
		/// <summary>
		/// NORMAL needs no entry here, because setToleranceSprite hides the sprite before the
		/// lookup. Any other tolerance missing from this table trips the assert there.
		/// </summary>
		private static readonly Hashtable TOLERANCES = new Hashtable(){
				{BattleAttr.TOLERANCE.WEAKNESS, "omega_text_p_weak"},
				{BattleAttr.TOLERANCE.HALF, "omega_text_p_tolerant"},
				{BattleAttr.TOLERANCE.INVALID, "omega_text_p_noeffect"},
				{BattleAttr.TOLERANCE.REFLECT, "omega_text_p_lashback"},
				{BattleAttr.TOLERANCE.ABSORPTION, "omega_text_p_absorbe"}
		};

		//===================================================================================
		// デリゲート
		//===================================================================================

		/// <summary>
		/// カードタップイベントのデリゲート.
		/// </summary>
		/// <param name="index">タップしたカードのインデックス.</param>
		public delegate void ClickEvent(int index);
		
		/// <summary>
		/// カードタップイベントのデリゲートを取得、設定します.
		/// </summary>
		public ClickEvent clickEvent { get { return _clickEvent; } set { _clickEvent = value; } }
		
		/// <summary>
		/// カードに触れた場合に、カードの説明を出力するイベントのデリゲート.
		/// </summary>
		/// <param name="index">カードのインデックス.</param>
		public delegate void DispCardDescEvent(int index);
		
		/// <summary>
		/// カードに触れた場合に、カードの説明を出力するイベントのデリゲートを取得、設定します.
		/// </summary>
		public DispCardDescEvent dispCardDescEvent {
				get { return _dispCardDescEvent; }
				set { _dispCardDescEvent = value; }
		}
		
		/// <summary>
		/// カードに触れた場合に、カードの説明を消すイベントのデリゲート.
		/// </summary>
		public Action unDispCardDescEvent {
				get { return _unDispCardDescEvent; }
				set { _unDispCardDescEvent = value; }
		}
		
		/// <summary>
		/// バーストを使用したイベントのデリゲート.
		/// </summary>
		/// <param name="card">使用したバーストカードの情報.</param>
		public delegate void BurstEvent(PossessionCard card);
		
		/// <summary>
		/// バーストを使用したイベントのデリゲートを取得、設定します.
		/// </summary>
		public BurstEvent burstEvent { get { return _burstEvent; } set { _burstEvent = value; } }

		/// <summary>
		/// バースト演出中かどうかのフラグのデリゲート.
		/// </summary>
		/// <param name="isActiveScreenMask">バーストカードの演出中か否か.</param>
		public delegate void setScreenMaskEvent(bool isActiveScreenMask);
		
		/// <summary>
		/// バースト演出中かどうかのフラグのデリゲートを取得、設定します.
		/// </summary>
		public setScreenMaskEvent setSMEvent { get { return _setScreenMaskEvent; } set { _setScreenMaskEvent = value; } }

		/// <summary>
		/// バーストカードが使用可能かどうかチェックするイベントのデリゲート.
		/// </summary>
		public delegate bool CanBurst();
		
		/// <summary>
		/// バーストカードが使用可能かどうかチェックするイベントのデリゲートを取得、設定します.
		/// </summary>
		public CanBurst canBurstCheck { get { return _canBurstCheck; } set { _canBurstCheck = value; } }
		
		/// <summary>
		/// フォーメーションを変更するイベントのデリゲート.
		/// </summary>
		/// <param name="index">変更するフォーメーションカードのインデックス.</param>
		public delegate void FormationEvent(int index);
		
		/// <summary>
		/// フォーメーションを変更するイベントのデリゲートを取得、設定します.
		/// </summary>
		public FormationEvent formationEvent { get { return _formationEvent; } set { _formationEvent = value; } }

		/// <summary>
		/// カードのロングプレスイベントのデリゲート.
		/// </summary>
		/// <param name="card">カード.</param>
		/// <param name="grade">クラスカードの場合は進化度 (クラスカード以外の場合は null).</param>
		public delegate void LongPressEvent(Card card, MasterClass.GRADE? grade);
		
		/// <summary>
		/// カードのロングプレスイベントのデリゲートを取得、設定します.
		/// </summary>
		public LongPressEvent longPressEvent { get { return _longPressEvent; } set { _longPressEvent = value; } }

		//===================================================================================
		// インスペクタ設定値 
		//===================================================================================
		
		[SerializeField] private TweenersPlayer _burstAnimPlayer;
		/// <summary>
		/// Its alpha is set back to 1 once a used burst card has been replaced in exitBurstUse.
		/// </summary>
		[SerializeField] private UISprite _parentObjectSprite;
		/// <summary>
		/// Its local position is the start point of every slide passed to move. exitBurstUse resets
		/// it to zero after a burst.
		/// </summary>
		[SerializeField] private GameObject _burstSetPosObj;
		/// <summary>
		/// Enabled only while a usable burst card may be swiped. onLongPress force-ends it so a
		/// long press does not also count as a drag.
		/// </summary>
		[SerializeField] private UIDragItem _dragItem;
		[SerializeField] private UISprite _burstArrow;
		/// <summary>
		/// move rewinds this tween and replays it from a given point, toward the tween's own to
		/// value, which this class never sets.
		/// </summary>
		[SerializeField] private TweenPosition _tweenPosition;
		/// <summary>
		/// Its object is active only while the tolerance list is non-empty. The end of its wait
		/// tween paces each switch to the next tolerance.
		/// </summary>
		[SerializeField] private TweenersPlayer _tolerancePlayer;
		[SerializeField] private UISprite _toleranceSprite;
		/// <summary>
		/// Whether this object is active is what isFormationSet reports.
		/// </summary>
		[SerializeField] private UISprite _formationSet;
		
		/// <summary>
		/// カード選択時の枠の色
		/// </summary>
		[SerializeField] private Color _selectColor = Color.white;
		
		/// <summary>
		/// カード非選択時の枠の色
		/// </summary>
		[SerializeField] private Color _unselectColor = Color.gray;

		//===================================================================================
		// メンバ変数
		//===================================================================================

		private DispCardDescEvent _dispCardDescEvent;			// カードに触れた場合に、カードの説明を出力するデリゲートメソッドのレファレンス.
		private Action _unDispCardDescEvent;			// カードに触れた場合に、カードの説明を消すデリゲートメソッドのレファレンス.
		private ClickEvent _clickEvent;												// カードがタップされた場合のデリゲートメソッドのレファレンス.
		private BurstEvent _burstEvent;												// コマンドが使用された場合のデリゲートメソッドのレファレンス.
		private setScreenMaskEvent _setScreenMaskEvent;								// スクリーンマスクを管理するデリゲートメソッドのレファレンス.
		private CanBurst _canBurstCheck;							// プレイヤーがバーストを使用可能かどうかをチェックするデリゲートメソッド.
		private FormationEvent _formationEvent;										// フォーメーションを変更するデリゲートメソッドのレファレンス.
		private LongPressEvent _longPressEvent;										// カードロングプレスイベントのデリゲートメソッドのレファレンス.
		/// <summary>
		/// Null until updateFormationCardInfo runs. A formation tap while it is null only plays the
		/// cancel sound.
		/// </summary>
		private FormationCard _formationCard;										// 編成カードの情報.
		/// <summary>
		/// Stored as the caller's own list, not a copy. Changing that list afterwards makes the
		/// next MoveNext on _curDispTolerance throw.
		/// </summary>
		private List<BattleAttr.TOLERANCE> _tolerances = new List<BattleAttr.TOLERANCE>();		// 表示する耐性.
		/// <summary>
		/// A struct enumerator kept in a field, so MoveNext on it advances this field itself.
		/// Reading Current before the first MoveNext gives the default value.
		/// </summary>
		private List<BattleAttr.TOLERANCE>.Enumerator _curDispTolerance;			// 現在表示している耐性.
		private Func<BattleAttr.TOLERANCE, Color> _getToleranceColor;				// 耐性の色を取得する関数.

		/// <summary>
		/// 複数の耐性表示を制御するタスクキュー.
		/// </summary>
		private TaskQueue _toleranceDispTaskQ = new TaskQueue(null, null);

		/// <summary>
		/// アイテムをタップしたときの，タッチした座標を格納
		/// </summary>
		private Vector3 _curSelectBasePos = Vector3.zero;


		/// <summary>
		/// Absolute vertical distance in world coordinates from _curSelectBasePos. It is reset to 0
		/// after every slide back, so a later long press is not refused by the 0.01 check in
		/// onLongPress.
		/// </summary>
		private float _birstLength;

		/// <summary>
		/// ロングプレス状態か
		/// </summary>
		private bool _longPress;

		/// <summary>
		/// Captured from the used card in initBurstUse. exitBurstUse reads it to choose which hand
		/// list to reload and whether to pass a class grade.
		/// </summary>
		private PossessionCard.TYPE _posType;

		//===================================================================================
		// プロパティ
		//===================================================================================

		/// <summary>
		/// バースト演出時、スワイプ演出時のアニメーションプレイヤー.
		/// 遷移時にcontinue用に操作するためアクセスする.
		/// </summary>
		public TweenersPlayer burstAnimPlayer {
			get { return _burstAnimPlayer; }
		}
		
		/// <summary>
		/// フォーメーションの選択アイコンが表示されているかを取得します.
		/// </summary>
		public bool isFormationSet { get { return _formationSet.gameObject.activeSelf; } }

		/// <summary>
		/// 耐性の色を取得する関数を取得，設定します．
		/// </summary>
		public Func<BattleAttr.TOLERANCE, Color> getToleranceColor {
				get { return _getToleranceColor; }
				set { _getToleranceColor = value; }
		}

		//===================================================================================
		// パブリックメソッド
		//===================================================================================
		
		/// <summary>
		/// 画面をタッチしたときにイベントを発行
		/// </summary>
		public override void onClick() {
				// The checks run in a fixed order. Formation cards never reach the long-press or
				// battle-card logic, and a pending long press swallows exactly one tap, even one
				// on an empty slot.
				Sys.assert(_clickEvent != null, "Click Delegate is null.");
				
				// 編成カード変更処理時
				if (_type == MasterCard.TYPE.FORMATION) {
						// 選択されたカードがない場合
						if (_formationCard == null) {
								// 音再生
								SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.CANCEL);
								return;
						}
						
						// デリゲートに登録されているメソッドの呼び出し
						_formationEvent.Invoke(this.index);
						return;
				}
				
				// ロングプレス状態から戻るとき
				if (_longPress) {
						_longPress = false;
						// Slides the card back from the set position and clears the distance,
						// undoing the state left by onLongPress.
						move(_burstSetPosObj.transform.localPosition);
						_birstLength = 0;
						return;
				}
				
				// カード情報が存在しないならここで抜ける
				if (_card == null) {
						// 音再生
						SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.CANCEL);
						return;
				}
				
				// _card.data must be a BattleCard here; other data throws InvalidCastException.
				BattleCard card = (BattleCard)_card.data;
				
				// バトルカードならば
				switch (card.cm.battleCardType) {
						case MasterBattleCard.BATTLE_CARD_TYPE.SKILL :
								
								// 使用回数が残っているかどうかのチェック
								if (isUsable() == false) {
										
										// 使用不可能カードの説明を表示し，タイマーを開始するメソッド
										dispUnusableCardMsg(() => {
												// 使用不能カードの表示を止める
												_unDispCardDescEvent();
										});
										
										// 使用できない旨の SE 再生
										SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.CANCEL);
										
										// カードの説明を出力
										_dispCardDescEvent(this.index);
										
								}
								else {
										
										// カードのクリックイベントを出力
										_clickEvent(this.index);
								}
								break;
								
						case MasterBattleCard.BATTLE_CARD_TYPE.BURST :
								
								// バーストカードが使用できるかどうかのチェック
								if (isUsable() == false) {
										
										// 使用不可能カードの説明を表示し，タイマーを開始するメソッド
										dispUnusableCardMsg(() => {
												// 使用不能カードの表示を止める
												_unDispCardDescEvent();
										});
										
										// 使用できない旨の SE 再生
										SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.CANCEL);
										
										// カードの説明を出力
										_dispCardDescEvent(this.index);
										
								}
								else {
										// メソッド経由でバーストカードが使えるかどうか確認
										if (canBurstCheck()) {
												
												// ドラックを有効にする
												setUIDragItem(true);
												
												// スライド移動を開始する
												move(_burstSetPosObj.transform.localPosition);
												
												// バーストカードの移動距離を初期化する
												_birstLength = 0;
										}
								}
								break;
				}
		}

		/// <summary>
		/// UIDragItem.onTriggerにて呼ばれる．UIDragItemからの離脱時に UIDragItem が有効かどうかを判定する．
		/// 有効:ドラッグ または トリガー による遷移を認める
		/// </summary>
		public void onTrigger() {
				if (_type == MasterCard.TYPE.FORMATION) {
						return;
				}
				
				//　一度だけ使用できるカードの場合には，この判定は行わない
				if (isUsable() == false) {
						// Unusable cards get dragging turned off, so they cannot be swiped.
						setUIDragItem(false);
						return;
				}

				// カード情報が不正なときとバーストカードではないとき
				BattleCard card = (BattleCard)_card.data;
				bool isBurstCard = (card.cm.battleCardType == MasterBattleCard.BATTLE_CARD_TYPE.BURST);
				// Dragging stays on only for burst cards. A usable skill card gets it disabled and
				// no polling task is added.
				setUIDragItem(isBurstCard);
				if (!isBurstCard) {
						return;
				}
				
				// The baseline is taken at trigger time, so only movement after this point counts
				// toward the swipe.
				_curSelectBasePos = _commonCardObj.transform.position;

				TaskSystem.Tasks task = new TaskSystem.Tasks();
				task.Add(new Task(null,()=>{
						// Runs each frame while the task lives. The absolute value makes a swipe
						// in either vertical direction count. For example, with base y 0.0: a
						// final y of 0.7 gives 0.7 > 0.5, which uses the burst; 0.005 is < 0.01,
						// which shows the description; 0.3 slides the card back.
						float verticalMove = _commonCardObj.transform.position.y - _curSelectBasePos.y;
					
						_birstLength = Mathf.Abs(verticalMove);
						
						//指が離れたタイミングを検知する
						if (SingletonBaseWithGameObject<InputAdapter>.getInstance().touchCount == 0) {
								//スワイプしたと判定
								if (_birstLength > GESTURE_OPERATION_THRESHOLD) {
										// バーストカードの使用
										onClickBurstCard();
								}
								//タッチと判断
								else if (_birstLength < BURST_CLICK_GESTURE_THRESHOLD) {
										//使用を見送る
										_dispCardDescEvent(this.index);
								}
								else {
										//スワイプを途中までやって終了したと判定 元の位置に戻す
										move(_burstSetPosObj.transform.localPosition);
										_birstLength = 0;
								}
								return TaskSystem.RESULT.END;
						}
						return TaskSystem.RESULT.RUN;
				}, null));
				addTasks(task, false);
		}
		
		/// <summary>
		/// カードをロングプレスしたときにイベントを発行
		/// </summary>
		public override void onLongPress() {
				if (_type == MasterCard.TYPE.FORMATION) {
						return;
				}
				
				// 微小なスワイプを起こしていたらリターン
				if (_birstLength > BURST_CLICK_GESTURE_THRESHOLD) {
						return;
				}
				
				// デッキカード情報がないならリターン
				if (_card == null) {
						return;
				}
				
				Sys.assert(_longPressEvent != null, "Long Press Event is null.");
				
				// チュートリアルが終了していない場合は長押しを許可しない
				bool tutorialEnd = SingletonBase<DataManager>.getInstance().player.getMine().playerTutorialState.isTutorialEnd;
				// Before the tutorial ends, a long press does nothing and _longPress stays false.
				if (tutorialEnd == false) {
						return;
				}
				
				// Set before the slide, so the tap that ends the press returns the card instead of
				// using it.
				_longPress = true;
				
				move(_burstSetPosObj.transform.localPosition);
				_birstLength = 0;
				_dragItem.forceEnd();			        // ロングプレスをした場合には,一度onTriggerを呼び出してからonLongPressへ．よってUIDragItemを強制終了させる
				_longPressEvent(_card.data, grade); // ロングプレス詳細ウィンドウの呼び出し
		}
		
		/// <summary>
		/// 表示する耐性を更新します．
		/// </summary>
		/// <param name="tolerances">表示する耐性のリスト．</param>
		public void updateToleranceDisp(List<BattleAttr.TOLERANCE> tolerances) {
				_tolerances = tolerances;
				_curDispTolerance = _tolerances.GetEnumerator();
				// Points the enumerator at the first tolerance. initDispTolerance can then show
				// element 0 at once; an empty list is hidden there.
				resetCurTolerance();
				initDispTolerance();
		}

		/// <summary>
		/// Cardを更新する
		/// </summary>
		/// <param name="formationData">フォーメーションカードのデータ</param>
		public virtual void updateFormationCardInfo(FormationCard formationData) {
				_formationCard = formationData;
				// With the type set to FORMATION, onClick, onTrigger and onLongPress all take
				// their formation branch from now on.
				_type = MasterCard.TYPE.FORMATION;
				_commonCardObj.setCardColor(_canUseColor);
				_commonCardObj.setLock(false);
				_commonCardObj.setConstraint(false);
				setBurstArrowActive(false);
				setUIDragItem(false);
				_commonCardObj.updateCardInfo(formationData, null);
		}

		/// <summary>
		/// フォーメーションの選択アイコンを表示する/しないを切り替える
		/// </summary>
		/// <param name="active">表示するかしないか</param>
		public void setFormationIcon(bool active) {
				// SetActive is called only when the state actually changes.
				if (_formationSet.gameObject.activeSelf != active) {
					   _formationSet.gameObject.SetActive(active);
				}
		}
		
		/// <summary>
		/// フォーメーションカードが選択されたか表す色を設定する
		/// </summary>
		/// <param name="isSelected">選択中かどうか</param>
		public void setFormationSelectedColor(bool isSelected) {
				_commonCardObj.setCardColor(isSelected ? _selectColor : _unselectColor);	// 色設定
		}
		
		/// <summary>
		/// UIDragItemを設定
		/// </summary>
		/// <param name="active"></param>
		public void setUIDragItem(bool active) {
				_dragItem.enabled = active;
		}
		
		/// <summary>
		/// カードの色を設定
		/// </summary>
		/// <param name="selectionDisp">色の有効・無効を切り替える</param>
		public void setSelectColor(bool selectionDisp = true) {
				// 一度のみを使用できるカードの場合には，色の切り替えを行わない
				if (isUsable() == false) {
						return;
				}
				
				_commonCardObj.setCardColor(selectionDisp ? _selectColor : _unselectColor);	// 色設定
		}
		
		/// <summary>
		/// 矢印を表示する/しないを切り替える
		/// </summary>
		/// <param name="isActive">表示するかどうか</param>
		public void setBurstArrowActive(bool isActive) {
				// The arrow shows only when the card is usable and display is requested. Passing
				// true for an unusable card still hides it.
				_burstArrow.gameObject.SetActive(isUsable() == true && isActive);
		}
		
		/// <summary>
		/// カードを縦向きに半回転させる
		/// </summary>
		public void halfRotationCylinder() {
				_commonCardObj.halfRotationCylinder();
		}

		/// <summary>
		/// スワイプの座標からスワイプで移動できるようにする;
		/// </summary>
		/// <param name="from">スワイプ開始座標</param>
		public void move(Vector3 from) {
				// Resetting the factor to 0 makes each call restart the slide from the given
				// point, even while an earlier slide is still playing.
				_tweenPosition.tweenFactor = 0;
				_tweenPosition.from = from;
				_tweenPosition.enabled = true;
				_tweenPosition.PlayForward();
		}

		/// <summary>
		/// Cardを更新する
		/// </summary>
		/// <param name="type">カードの種類</param>
		/// <param name="card">所持カード</param>
		/// <param name="isConstraint">もう手札を引けないかどうか</param>
		/// <param name="grade">クラスカードの場合は進化度</param>
		public override void updateCardInfo(MasterCard.TYPE type, PossessionCard card, bool isConstraint, MasterClass.GRADE? grade) {
				base.updateCardInfo(type, card, isConstraint, grade);
				
				// The formation icon is shown only for formation cards and is hidden for every
				// other type.
				setFormationIcon(type == MasterCard.TYPE.FORMATION);
				
				if (isUsable() == true) {
						// When the card is usable, its data is treated as a BattleCard, and only
						// burst cards show the swipe arrow.
						BattleCard battleCard = (BattleCard)_card.data;
						setBurstArrowActive(battleCard.cm.battleCardType == MasterBattleCard.BATTLE_CARD_TYPE.BURST);
				}
				else {
						setBurstArrowActive(false);
				}
		}
		
		//===================================================================================
		// プライベートメソッド
		//===================================================================================

		// Initialize
		protected override void Start() {
				base.Start();
				Sys.assert(_formationSet != null, "formationSet is null.");
				// NONE holds back no direction: the drag item moves the card with the finger, and the
				// swipe distance is read from the card's own position.
				_dragItem.movement.up(UIDragItem.MOVEMENT.NONE);	// ドラックされた場合に上下移動しないようにする
		}
		
		protected override void Update() {
				base.Update();
				// Runs one step of the tolerance switching chain each frame after the base update.
				_toleranceDispTaskQ.execute();
		}

		/// <summary>
		/// バーストカードのクリックが完了したときに呼び出されます.
		/// </summary>
		private void onClickBurstCard() {

				// バーストカードが使用できるかどうかのメソッドを実行する
				if (canBurstCheck() == false) {
						return;
				}
				
				BattleCard card = _card.data as BattleCard;
				if (card.cm.battleCardType != MasterBattleCard.BATTLE_CARD_TYPE.BURST) {
						return;
				}
								
				TaskSystem.Tasks task = new TaskSystem.Tasks();
				// initBurstUse, executeBurstUse and exitBurstUse are given to one Task.
				// executeBurstUse returns RUN until the burst start tween list has ended.
				task.Add(
								new Task(
												initBurstUse,
												executeBurstUse,
												exitBurstUse
								)
				);
				addTasks(task, true);
		}

		/// <summary>
		/// バーストカードのクリック時の初期化
		/// </summary>
		private void initBurstUse() {
			if (_card == null) {
				return;
			}

			// スワイプしきった旨のSE再生
			SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_BATTLE_PLAYER.BURST_ANTHEM);
			// Saved before the burst events fire, so exitBurstUse reloads the hand from the same
			// card source.
			_posType = _card.posType;
		
			// スクリーンマスクの設定, バーストアニメーション開始
			_setScreenMaskEvent(true);
			_burstAnimPlayer.playStartTweenerList();
		
			// プレイヤーの本体の演出が必要ならEventを起こす
			_burstEvent(_card);
		}
		
		/// <summary>
		/// バーストを使用したときのタスク
		/// </summary>
		/// <returns></returns>
		private TaskSystem.RESULT executeBurstUse() {
			// チャージ演出ティーンが完了していたら
			if (_burstAnimPlayer.isStartTweenerListEnded() == false) {
				return TaskSystem.RESULT.RUN;
			}
			return TaskSystem.RESULT.END;
		}
		
		/// <summary>
		/// バーストを使用したときの終了処理
		/// </summary>
		private void exitBurstUse() {
			Sys.assert(_burstEvent != null, "Burst Delegate is null.");
			
			_setScreenMaskEvent(false);
			// Both the card and the slide start point go back to the origin, so the next move
			// starts from a clean position.
			_commonCardObj.transform.localPosition = Vector3.zero;
			_burstSetPosObj.transform.localPosition = Vector3.zero;
			
			PlayerCharacter player = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
			
			// デッキカードを更新する
			PossessionCard[] cards = player.playerDungeon.getHandCards(_posType, MasterCard.TYPE.BATTLE);
			MasterClass.GRADE? grade = null;
			if (_posType == PossessionCard.TYPE.CLASS) {
				grade = player.avatar.classInfo.grade;
			}
			TaskSystem.Tasks task = new TaskSystem.Tasks();
			task.Add(
				new Task(
					() =>
					{
						updateCardInfo(MasterCard.TYPE.BATTLE, cards[_index], false, grade);
					},
					() =>
					{
						// カードが存在していて読み込めていたら
						if (!onLoadedMainTex()){
							return TaskSystem.RESULT.RUN;
						}
						
						// Clears the swipe distance so the refreshed card accepts a long press.
						_birstLength = 0;
						_parentObjectSprite.alpha = 1;
						_frameInOutPlayer.playStartTweenerList();
						return TaskSystem.RESULT.END;
					}, null
				)
			);
			addTasks(task, true);
		}

		/// <summary>
		/// 耐性の表示タスクキューを初期化する．
		/// </summary>
		private void initDispTolerance() {
				// 表示する耐性がないなら非表示にして終了
				if (_tolerances.Count <= 0) {
						// With no tolerances, the whole badge is hidden and no switching task is
						// started.
						_tolerancePlayer.gameObject.SetActive(false);
						return;
				}
				_tolerancePlayer.gameObject.SetActive(true);

				// 初期表示
				setToleranceSprite();

				// 表示切り替えタスク追加
				TaskSystem.Tasks tasks = new TaskSystem.Tasks();
				addSwitchDispToleranceTasks(tasks);

				// タスク追加
				_toleranceDispTaskQ.add(tasks);
		}

		/// <summary>
		/// 耐性の表示切り替えタスクの初期処理．
		/// </summary>
		private void initSwitchDispTolerance() {
				// 表示切替
				setToleranceSprite();

				// 待ちアニメ開始
				_tolerancePlayer.playWaitTweenerList();
		}

		/// <summary>
		/// 耐性の表示切り替えの実行処理を行う．
		/// </summary>
		private TaskSystem.RESULT executeSwitchDispTolerance() {
				return _tolerancePlayer.isWaitTweenerListEnded()? TaskSystem.RESULT.END : TaskSystem.RESULT.RUN;
		}

		/// <summary>
		/// 耐性の表示切り替えタスクの終了処理．
		/// </summary>
		private void exitSwitchDispTolerance() {
				// 次の耐性に切り替えを行う
				moveNextTolerance();

				// 切り替えタスク追加
				TaskSystem.Tasks tasks = new TaskSystem.Tasks();
				if (addSwitchDispToleranceTasks(tasks) == false) {
						return;
				}
				
				// タスク追加
				_toleranceDispTaskQ.add(tasks);
		}

		/// <summary>
		/// 耐性の表示切り替えのタスクを追加します．
		/// </summary>
		/// <param name="tasks">タスクの追加先.</param>
		/// <returns>タスクを追加できたか．</returns>
		private bool addSwitchDispToleranceTasks(TaskSystem.Tasks tasks) {
				// The init step shows the current entry and starts the wait tween, execute polls
				// that tween, and exit advances and chains a new task. One call therefore starts
				// an endless cycle. For example, [WEAKNESS, NORMAL, HALF] shows WEAKNESS, then
				// nothing for one wait, then HALF, then WEAKNESS again.
				tasks.Add(new Task(initSwitchDispTolerance, executeSwitchDispTolerance, exitSwitchDispTolerance));
				return true;
		}

		/// <summary>
		/// 現在表示している耐性のスプライトを設定する．
		/// </summary>
		private void setToleranceSprite() {
				BattleAttr.TOLERANCE tolerance = _curDispTolerance.Current;
				// A value outside the enum, such as a bad cast, trips this assert before the
				// lookup.
				Sys.assert(Enum.IsDefined(typeof(BattleAttr.TOLERANCE), tolerance), "unknown tolerance \"" + tolerance + "\"");

				// 表示しないで終了
				if (tolerance == BattleAttr.TOLERANCE.NORMAL) {
						// NORMAL hides only the sprite. It still takes a full wait tween in the
						// cycle, and the badge object stays active.
						_toleranceSprite.gameObject.SetActive(false);
						return;
				}

				// 表示するので表示状態にして，スプライト変更
				_toleranceSprite.gameObject.SetActive(true);
				Sys.assert(TOLERANCES.ContainsKey(tolerance), "undefined tolerance image name \"" + tolerance + "\"");
				_toleranceSprite.spriteName = TOLERANCES[tolerance] as string;
				// getToleranceColor has to be assigned before any tolerance other than NORMAL is
				// displayed.
				_toleranceSprite.color = _getToleranceColor(tolerance);
		}

		/// <summary>
		/// 現在の耐性表示位置を初期化する．
		/// </summary>
		private void resetCurTolerance() {
				_curDispTolerance = _tolerances.GetEnumerator();
				// A single MoveNext makes Current the first element. For an empty list it returns
				// false and Current stays the default.
				_curDispTolerance.MoveNext();
		}

		/// <summary>
		/// 現在の耐性表示位置を次に進める．
		/// </summary>
		private void moveNextTolerance() {
				// 次の要素は存在するので移動して終了
				if (_curDispTolerance.MoveNext()) {
						// When the last element has passed, resetCurTolerance wraps back to the
						// first. With two entries, the third advance shows the first entry again.
						return;
				}

				// 次の要素は存在しないので先頭を指しなおして終了
				resetCurTolerance();
		}
}
