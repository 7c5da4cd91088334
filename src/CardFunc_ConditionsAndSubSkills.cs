/*
 * Implements card effects for the dungeon and for battle sub-skills as nested classes of CardFunc,
 * each following the AbstractFunc shape of init (parse string parameters), addPreTasks (queue
 * visuals before the change), updateData (change game state) and addPostTasks (queue visuals
 * after). The dungeon effects act on target.units or target.points: they shorten reload waits,
 * grant turn-lasting conditions through ConditionBase, discount treasure boxes and remove point
 * attributes. The battle sub-skills derive from AbstractBattleSubSkillFunc, which requires a
 * BattleScene with an EnemyBattle. Their updateData changes reward ratios, steals money, luck or a
 * card, clears buffs, heals or shortens reloads, and writes a localized message into
 * EnemyBattle.executedSubSkillMessage. Most updateData methods read fields that init fills, so
 * they rely on init having returned true.
 */
using System;
using System.Collections.Generic;
using static TaskSystem;
using UnityEngine;
using LOCALE_CARD_SUBSKILL = LocaleDef.CARD_SUBSKILL;

/// <summary>
/// カード効果
/// </summary>
public static partial class CardFunc {
	private partial class ShortenReloadWait : AbstractFunc {

		/// <summary>
		/// Lets every targeted GameMainPlayer that is not cursed recover reload waits across all
		/// card types by _turn. It also passes the uid of the card in the player's current card
		/// selection result, when there is one. Units that are not GameMainPlayer are ignored.
		/// </summary>
		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target) {
			//選択対象なし
			List<ISceneUnit> units = target.units;
			if(units == null || units.Count <= 0) {
				return;
			}

			units.ForEach(
				delegate(ISceneUnit sceneUnit) {
					GameMainPlayer player = sceneUnit as GameMainPlayer;
					if(player == null) {
						return;
					}

					//呪い中は再使用待機状態解除不可
					if(player.chara.isCondition(AbstractUnit.CONDITION.CURSE)) {
						return;
					}

					// cardUids holds at most one uid. It stays empty when the dungeon has no
					// selection result or the result has no card.
					List<uint> cardUids = new List<uint>();
					AbstractCardSelect.Result r = player.chara.playerDungeon.cardSelectResult;
					if(r != null) {
						Card card = r.card;
						if(card != null) {
							cardUids.Add(card.uid);
						}
					}
					player.chara.curDeck.recoverReloadAllType(_turn, cardUids);
				}
			);
		}

		/// <summary>
		/// Builds one TaskSystem holding a TaskQueue for each ally controller, with a joy animation
		/// followed by an up-arrow effect at the unit's transform. It returns false and adds
		/// nothing when there are no targets. Otherwise it returns true even if no target was an
		/// ally, and an empty TaskSystem is added.
		/// </summary>
		protected override bool addPostTasks(
			TaskSystem.Tasks tasks,
			GameSceneRoot scene,
			ISceneUnit invoker,
			Target target
		) {

			List<ISceneUnit> units = target.units;

			//選択対象なし
			if(units == null || units.Count <= 0) {
				return false;
			}
			
			EffectManager em = SingletonBaseWithGameObject<EffectManager>.getInstance();

			//効果対象
			//1つのタスクにする（対象全員が対象となり1つのカードで決まる）
			TaskSystem ts = new TaskSystem(null, null);
			foreach(ISceneUnit unit in units) {
				//味方以外ならスキップ
				AbstractPlayerController controller = unit as AbstractPlayerController;
				if(controller == null) {
					continue;
				}

				TaskQueue taskQ = new TaskQueue(null, null);

				//喜び
				TaskSystem.Tasks actTasks = new TaskSystem.Tasks();
				controller.addActTasks(actTasks, AbstractPlayerController.FLAGED_ANIM.JOY, 0.0f);
				taskQ.add(actTasks);

				//上矢印エフェクト
				taskQ.add(
					new Task(
						() => {
							// The lambda captures em and the loop's unit, so the arrow is emitted
							// at that unit's transform when the queue reaches this task, not when
							// the task is built.
							em.emitByName(
								PathDef.PACK_TYPE.EF_BATTLE,
								"ef_f_arrow/ef_f_arrow_up",
								unit.obj.transform
							);
						},
						null,
						null
					)
				);

				ts.add(taskQ);
			}

			tasks.Add(ts);

			return true;
		}
	}

	/// <summary>
	/// Grants BONUS_LUCK to ally units. Parsing, visuals and the state change are all inherited
	/// from ConditionBase.
	/// </summary>
	private class BonusLuck : ConditionBase {
		public BonusLuck() {
			condition = AbstractUnit.CONDITION.BONUS_LUCK;
			selTarget = CONDITION_TARGET.UNIT;
		}
	}

	/// <summary>
	/// Grants RESCUE_REQUEST to ally units. Unlike the plain ConditionBase subclasses, it also adds
	/// a rescue-request effect after the change.
	/// </summary>
	private class ResqueRequest : ConditionBase {
		public ResqueRequest() {
			condition = AbstractUnit.CONDITION.RESCUE_REQUEST;
			selTarget = CONDITION_TARGET.UNIT;
		}

		/// <summary>
		/// Iterates _units, the copy that ConditionBase.init took of target.units, rather than the
		/// target argument. Each AbstractPlayerController appends its own effect tasks straight
		/// into tasks. Returns true even when nothing was added.
		/// </summary>
		protected override bool addPostTasks(
			TaskSystem.Tasks tasks,
			GameSceneRoot scene,
			ISceneUnit invoker,
			Target target
		) {

			_units.ForEach(
				delegate(ISceneUnit sceneUnit) {
					AbstractPlayerController controller = sceneUnit as AbstractPlayerController;
					if(controller == null) {
						return;
					}
					controller.addResqueRequestEffectTasks(tasks);
				}
			);

			return true;
		}
	}

	/// <summary>
	/// Applies a time-limited discount to treasure-box dungeon points. values[0] is the limit time
	/// and values[1] the rate, both parsed as uint.
	/// </summary>
	private class TreasureDiscountUp : AbstractFunc {
		uint _limitTime;
		uint _rate;

		public TreasureDiscountUp() {
		}

		/// <summary>
		/// Fails when the base init fails or when either of the first two values does not parse as
		/// uint.
		/// </summary>
		public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid) {
			if(!base.init(scene, invoker, target, values, effectiveCardUid)) {
				return false;
			}

			//パラメータ解析
			if(!tryParseUInt(values, 0, out this._limitTime)) {
				return false;
			}

			if(!tryParseUInt(values, 1, out this._rate)) {
				return false;
			}

			return true;
		}

		protected override bool addPreTasks(
			TaskSystem.Tasks tasks,
			GameSceneRoot scene,
			ISceneUnit invoker,
			Target target
		) {
			// Queues nothing before the change; all visuals for this effect come from
			// addPostTasks.
			return false;
		}

		/// <summary>
		/// For each target point whose data event is a DungeonEventTreasureBox, stores the discount
		/// on that event. It then opens the point's signboard for LIMIT_OPEN_TIME unless the point
		/// is already force-opened. Points without a treasure box are skipped.
		/// </summary>
		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target) {
			List<GameMainDungeonPoint> points = target.points;

			//選択対象なし
			if(points == null || points.Count <= 0) {
				return;
			}

			points.ForEach(
				delegate(GameMainDungeonPoint point) {
					DungeonEventTreasureBox tb = point.data.eve as DungeonEventTreasureBox;
					if(tb == null) {
						return;
					}

					//ダンジョンイベントの値更新
					tb.setTreasureDiscountTime(this._limitTime, this._rate);

					//宝箱アクション中で強制オープンになった宝箱は次も強制オープンのまま
					//そこですでに強制オープン済みならこれ以上の処理は不要
					if(point.isForceOpened()) {
						return;
					}

					//立札を開く
					point.limitOpen(LIMIT_OPEN_TIME);
				}
			);
		}

		/// <summary>
		/// Queues a discount effect for each target point that is opened, has an active point
		/// object and whose scene event is a GameMainDungeonEventTreasureBox. When there is at
		/// least one target point, a one-second wait is always appended, even if no effect was
		/// queued. This method checks point.eve, while updateData checked point.data.eve.
		/// </summary>
		protected override bool addPostTasks(
			TaskSystem.Tasks tasks,
			GameSceneRoot scene,
			ISceneUnit invoker,
			Target target
		) {
			List<GameMainDungeonPoint> points = target.points;

			//選択対象なし
			if(points == null || points.Count <= 0) {
				return false;
			}

			points.ForEach(
				delegate(GameMainDungeonPoint point) {
					//開いていない
					if(!point.isOpened()) {
						return;
					}

					GameObject obj = point.pointObj;
					//3D立札生成済みになりgameobjectがnullでないこと、表示状態であること
					if(obj == null || !obj.activeSelf) {
						return;
					}

					//宝箱か
					GameMainDungeonEventTreasureBox eveTrasureBox = point.eve as GameMainDungeonEventTreasureBox;
					if(eveTrasureBox == null) {
						return;
					}

					//特殊演出：宝箱割引エフェクト
					tasks.Add(
						new Task(
							() => {
								// obj and eveTrasureBox are captured per point. The effect offset
								// comes from the treasure box for this point's data, so the effect
								// is placed relative to that box.
								SingletonBaseWithGameObject<EffectManager>.getInstance().emitByName(
									PathDef.PACK_TYPE.EF_BATTLE,
									"ef_f_trasure_box/ef_treasure_discont",
									obj.transform,
									null,
									null,
									eveTrasureBox.getObjectEffectOffset(point.data.data)
								);
							},
							null,
							null
						)
					);
				}
			);

			//小休止
			tasks.Add(new WaitTimeTask(1.0f));

			return true;
		}
	}

	/// <summary>
	/// Base for effects that give units a turn-lasting condition. A subclass constructor sets
	/// condition and selTarget. init then parses the group and number and builds _param from the
	/// master condition spec. addPreTasks queues arrows, targets and character reactions, and
	/// updateData adds _param to each unit that matches selTarget.
	/// </summary>
	private class ConditionBase : AbstractFunc {

		/// <summary>
		/// Copy of target.units taken in init. Both addPreTasks and updateData iterate this list,
		/// not the target passed to them.
		/// </summary>
		protected List<ISceneUnit> _units;
		/// <summary>
		/// The condition to grant. It is built in init from the master spec. When condition is
		/// NONE, it may instead be filled inside the pre-task from a player's added conditions.
		/// </summary>
		protected AbstractUnit.ConditionParam _param;
		protected uint _groupId;
		/// <summary>
		/// Stays 0 when condition is NONE, because values[1] is parsed only for other conditions.
		/// </summary>
		protected uint _no;

		protected AbstractUnit.CONDITION _condition;
		CONDITION_TARGET _selTarget;
		AbstractUnit.CONDITION_TYPE _type;

		public ConditionBase() {
		}

		public AbstractUnit.CONDITION condition {
			get {
				return this._condition;
			}

			set {
				this._condition = value;
			}
		}

		public CONDITION_TARGET selTarget {
			get {
				return this._selTarget;
			}

			set {
				this._selTarget = value;
			}
		}

		public AbstractUnit.CONDITION_TYPE type {
			get {
				return this._type;
			}

			set {
				this._type = value;
			}
		}

		public uint no {
			get {
				return this._no;
			}
		}

		public uint groupId {
			get {
				return this._groupId;
			}
		}
		
		/// <summary>
		/// values[0] is the condition group id; values[1] is the condition number, read only when
		/// condition is not NONE. The master spec is looked up by the triple (groupId, condition,
		/// no). For example, values {"3","2"} on a BONUS_LUCK subclass fetch group 3, number 2 for
		/// BONUS_LUCK, and that entry's values go into the new ConditionParam.
		/// </summary>
		public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid) {

			if(!base.init(scene, invoker, target, values, effectiveCardUid)) {
				return false;
			}

			//パラメータ解析
			//条件グループID
			if(!tryParseUInt(values, 0, out this._groupId)) {
				return false;
			}


			//条件無し以外
			if(this._condition != AbstractUnit.CONDITION.NONE) {
				//条件ID
				if(!tryParseUInt(values, 1, out this._no)) {
					return false;
				}

				//条件値リストをマスターから取得
				MasterConditionSpec.ConditionSpecDetail cond
					= SingletonBase<DataManager>.getInstance().masterConditionSpec.get(
						this._groupId,
						this._condition,
						this._no
					);

				//条件パラメータ
				this._param = new AbstractUnit.ConditionParam(this._condition, cond.values);
			}

			// Copies the target's list, so later changes to target.units do not reach _units.
			this._units = new List<ISceneUnit>(target.units);

			return true;
		}

		/// <summary>
		/// Queues a single task whose work is decided only when it runs. That task resolves _param
		/// if needed, picks debuff or buff visuals and appends one TaskSystem of per-unit effects
		/// to the same taskQ. Returns false without queuing anything when _units is empty.
		/// </summary>
		protected override bool addPreTasks(
			TaskSystem.Tasks tasks,
			GameSceneRoot scene,
			ISceneUnit invoker,
			Target target
		) {

			if( this._units == null || this._units.Count <= 0 ) {
				return false;
			}

			//効果対象取得タスク
			TaskQueue taskQ = new TaskQueue(null, null);
			taskQ.add(
				new Task(
					() => {
						// With no master-derived _param (condition NONE), it checks each
						// GameMainPlayer target's added conditions and takes the first entry of
						// each non-empty list, so the last such player in _units decides _param.
						// If no player has any, the lambda returns and no effects are queued.
						if( this._param == null ) {

							foreach(ISceneUnit controller in this._units) {
								//現在の条件
								GameMainPlayer player = controller as GameMainPlayer;
								if(player == null) {
									continue;
								}
								List<AbstractUnit.ConditionParam> conds
									= player.chara.playerDungeon.getAddedConditions( player.chara );
								//条件無し
								if(conds.Count <= 0) {
									continue;
								}
								this._param = conds.First();
							}

							//条件無し
							if( this._param == null ) {
								return;
							}
						}

						//アップ系かダウン系かで違う矢印エフェクトを使う
						bool isDebuff = AbstractUnit.isDebuff(this._param.type);
						// A buff gets the up arrow, the buff target shot, white tint and a JOY
						// reaction. A debuff gets the down arrow, the other target shot tinted
						// with the category color and the OVERCGLOUDED reaction.
						string arrowEffName = isDebuff ? "ef_f_arrow/ef_f_arrow_down" : "ef_f_arrow/ef_f_arrow_up";
						string targetEffName = isDebuff ? "ef_f_target_shot/ef_f_target_shot_e" : "ef_f_target_shot/ef_f_target_shot_bufu";

						//デバフのときターゲットエフェクトがカテゴリ色になる
						Color targetEffectColor = isDebuff ? this._param.categoryColor : new Color(1, 1, 1);

						EffectManager em = SingletonBaseWithGameObject<EffectManager>.getInstance();

						//効果対象
						//1つのタスクにする（対象全員が対象となり1つのカードで決まる）
						TaskSystem ts = new TaskSystem(null, null);
						foreach(ISceneUnit tmpUnit in this._units) {

							// Skips units that do not match selTarget. A selTarget outside these
							// three cases skips nobody.
							switch(this._selTarget) {
							case CONDITION_TARGET.UNIT:
								//味方以外ならスキップ
								if( (tmpUnit as AbstractPlayerController) == null ) {
									// This continue moves the foreach to the next unit; break only
									// leaves the switch.
									continue;
								}
								break;

							case CONDITION_TARGET.ENEMY:
								//敵以外ならスキップ
								if( (tmpUnit as GameMainEnemyUnit) == null ) {
									continue;
								}
								break;

							case CONDITION_TARGET.PLAYER:
								//プレイヤー以外ならスキップ
								if( (tmpUnit as GameMainPlayer) == null ) {
									continue;
								}
								break;
							}

							//矢印＋的エフェクト
							TaskSystem.Tasks arrowAndTargetTasks = new TaskSystem.Tasks();

							//矢印
							arrowAndTargetTasks.Add(
								new Task(
									() => {
										em.emitByName(
											PathDef.PACK_TYPE.EF_BATTLE,
											arrowEffName,
											tmpUnit.obj.transform
										);
									},
									null,
									null
								)
							);

							//的
							arrowAndTargetTasks.Add(
								new OneShotEffectTask(
									PathDef.PACK_TYPE.EF_BATTLE,
									targetEffName,
									tmpUnit.obj.transform,
									null,
									0.0f,
									targetEffectColor
								)
							);

							//味方
							AbstractPlayerController playerCtrl = tmpUnit as AbstractPlayerController;
							// Units that are not AbstractPlayerController get only the arrow and
							// target effects. Allies also add a reaction animation, placed in the
							// same TaskSystem as those effects. GameMainPlayer allies route that
							// whole group through a cut-in.
							if(playerCtrl == null) {
								ts.add(arrowAndTargetTasks);
							} else {
								//上昇または低下状態演出
								TaskSystem arrowAndTargetQ = new TaskSystem(null, null);

								//喜び、憂い
								TaskSystem.Tasks actTasks = new TaskSystem.Tasks();
								AbstractPlayerController.FLAGED_ANIM flag =
									isDebuff ? AbstractPlayerController.FLAGED_ANIM.OVERCGLOUDED : AbstractPlayerController.FLAGED_ANIM.JOY;
								playerCtrl.addActTasks(actTasks, flag, 0.0f);
								
								//エフェクトは同時に実施
								arrowAndTargetQ.add(arrowAndTargetTasks);
								arrowAndTargetQ.add(actTasks);

								//プレイヤーはカットインが入る場合がある
								GameMainPlayer player = tmpUnit as GameMainPlayer;
								if(player == null) {
									ts.add(arrowAndTargetQ);
								} else {

									//カットイン再生タスク
									TaskSystem.Tasks cutInUntilArrowTasks = new TaskSystem.Tasks();
									// The arrow, target and animation group is handed to the
									// cut-in builder instead of being added to ts, so for a
									// GameMainPlayer it runs only as part of cutInTasks.
									cutInUntilArrowTasks.Add(arrowAndTargetQ);


									TaskSystem.Tasks cutInTasks = new TaskSystem.Tasks();
									string effectiveValue = string.Empty;
									// EFF_VALUE_INDEX_TABLE maps a condition type to the index in
									// _param.values that holds its strength. If a type maps to
									// index 0 and values[0] is 20, the cut-in receives "20". Types
									// not in the table leave effectiveValue as it was set.
									if(AbstractUnit.ConditionParam.EFF_VALUE_INDEX_TABLE.ContainsKey(this._param.type)) {
										//バフの効力を取得
										effectiveValue
											= this._param.values[ (int)AbstractUnit.ConditionParam.EFF_VALUE_INDEX_TABLE[this._param.type] ].ToString();
									}

									//ダウン系
									if(isDebuff) {
										player.addConditionDebuffCutInTasks(
											cutInTasks,
											this._param,
											effectiveValue,
											this._param.categoryColor,
											cutInUntilArrowTasks
										);
									}
									//アップ系
									else {
										player.addConditionBuffCutInTasks(
											cutInTasks,
											this._param,
											effectiveValue,
											this._param.categoryColor,
											cutInUntilArrowTasks
										);
									}

									ts.add(cutInTasks);
								}
							}
						}

						taskQ.add(ts);
					},
					null,
					null
				)
			);

			tasks.Add(taskQ);

			return false;
		}

		/// <summary>
		/// Adds _param as a turn-continue effect to each unit of the kind selTarget names, using
		/// the same type filter as the pre-task. Nothing happens when _units is empty or _param
		/// could not be resolved.
		/// </summary>
		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target) {

			if( this._units == null || this._units.Count <= 0 ) {
				return;
			}

			//条件の取得に失敗していたら何もしない
			if( this._param == null ) {
				return;
			}

			this._units.ForEach(
				delegate(ISceneUnit sceneUnit) {

					//味方
					switch(this._selTarget) {
					case CONDITION_TARGET.UNIT:
						AbstractPlayerController player = sceneUnit as AbstractPlayerController;
						if(player == null) {
							return;
						}

						player.unit.addTurnContinueEffect( this._param );
						break;

					case CONDITION_TARGET.ENEMY:
						GameMainEnemyUnit enemy = sceneUnit as GameMainEnemyUnit;
						if(enemy == null) {
							return;
						}

						enemy.unit.addTurnContinueEffect( this._param );
						break;

					case CONDITION_TARGET.PLAYER:
						GameMainPlayer mainPlayer = sceneUnit as GameMainPlayer;
						if(mainPlayer == null) {
							return;
						}

						mainPlayer.unit.addTurnContinueEffect( this._param );
						break;
					}
				}
			);
		}

		protected override bool addPostTasks(
			TaskSystem.Tasks tasks,
			GameSceneRoot scene,
			ISceneUnit invoker,
			Target target
		) {
			// Queues nothing after the change. Subclasses such as ResqueRequest override this to
			// add their own effect.
			return false;
		}
	}

	/// <summary>
	/// Like the other small ConditionBase subclasses here, this only chooses the condition and an
	/// ally (UNIT) target filter; everything else is inherited.
	/// </summary>
	private class HealHpMove : ConditionBase {
		public HealHpMove() {
			condition = AbstractUnit.CONDITION.HEAL_HP_MOVE;
			selTarget = CONDITION_TARGET.UNIT;
		}
	}

	/// <summary>
	/// Grants AVOIDANCE_DEBUFF to allies via ConditionBase.
	/// </summary>
	private class AvoidanceDebuff : ConditionBase {
		public AvoidanceDebuff() {
			condition = AbstractUnit.CONDITION.AVOIDANCE_DEBUFF;
			selTarget = CONDITION_TARGET.UNIT;
		}
	}

	/// <summary>
	/// Grants UP_GRANT_DEBUFF to allies via ConditionBase.
	/// </summary>
	private class UpGrantDebuff : ConditionBase {
		public UpGrantDebuff() {
			condition = AbstractUnit.CONDITION.UP_GRANT_DEBUFF;
			selTarget = CONDITION_TARGET.UNIT;
		}
	}

	/// <summary>
	/// Grants BONUS_ATTR to allies via ConditionBase.
	/// </summary>
	private class BonusAttr : ConditionBase {
		public BonusAttr() {
			condition = AbstractUnit.CONDITION.BONUS_ATTR;
			selTarget = CONDITION_TARGET.UNIT;
		}
	}

	/// <summary>
	/// Grants BONUS_BURST to allies via ConditionBase.
	/// </summary>
	private class BonusBurst : ConditionBase {
		public BonusBurst() {
			condition = AbstractUnit.CONDITION.BONUS_BURST;
			selTarget = CONDITION_TARGET.UNIT;
		}
	}

	/// <summary>
	/// Removes one attribute type, given as values[0], from each target dungeon point. addPreTasks
	/// queues the removal effect and updateData removes the attribute.
	/// </summary>
	private class RemoveDungeonAttr : AbstractFunc {
		uint _attr;

		public RemoveDungeonAttr() {
		}

		public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid) {
			if(!base.init(scene, invoker, target, values, effectiveCardUid)) {
				return false;
			}

			//属性種別
			if(!tryParseUInt(values, 0, out this._attr)) {
				return false;
			}

			return true;
		}

		protected override bool addPreTasks(
			TaskSystem.Tasks tasks,
			GameSceneRoot scene,
			ISceneUnit invoker,
			Target target
		) {
			List<GameMainDungeonPoint> points = target.points;

			//選択対象なし
			if(points == null || points.Count <= 0) {
				return false;
			}

			//除去演出タスク
			points.ForEach(
				delegate(GameMainDungeonPoint point) {
					// The uint is cast straight to DungeonPointAttr.TYPE and wrapped in a
					// one-element array, the same form that updateData passes to removeAttr.
					point.addRemoveAttrEffectTasks(
						tasks,
						new DungeonPointAttr.TYPE[] {(DungeonPointAttr.TYPE)this._attr}
					);
				}
			);

			return true;
		}

		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target) {
			List<GameMainDungeonPoint> points = target.points;

			//選択対象なし
			if(points == null || points.Count <= 0) {
				return;
			}

			//除去
			points.ForEach(
				delegate(GameMainDungeonPoint point) {
					point.removeAttr( new DungeonPointAttr.TYPE[] {(DungeonPointAttr.TYPE)this._attr} );
				}
			);
		}

		protected override bool addPostTasks(
			TaskSystem.Tasks tasks,
			GameSceneRoot scene,
			ISceneUnit invoker,
			Target target
		) {
			return false;
		}
	}

	/// <summary>
	/// カード効果の移動オプション
	/// </summary>
	private class MoveOption : TypeParamValues<MoveOption.TYPE, MoveOption.PARAM, int> {
		public MoveOption() {
		}

		/// <summary>
		/// オプション種別
		/// </summary>
		public enum TYPE {
			/// <summary>
			/// オプションなし（プレイヤーの歩数をなし）
			/// </summary>
			THROUGH = 0,
			/// <summary>
			/// オプションなし（ただし最後にの1歩がモリのマスでも機能する）
			/// </summary>
			THROUGH_NO_LAST,
			/// <summary>
			/// モリのマスに入る前に停止
			/// </summary>
			STOP_BEFORE,
			/// <summary>
			/// モリの場所でも停止
			/// </summary>
			STOP_FORCE,
			/// <summary>
			/// ワープ移動
			/// </summary>
			WARP,
		};

		/// <summary>
		/// オプションパラメータ
		/// </summary>
		public enum PARAM {
			/// <summary>
			/// 無し
			/// </summary>
			NONE = 0,
			/// <summary>
			/// 敵
			/// </summary>
			ENEMY		= 1,
			/// <summary>
			/// 女宝
			/// </summary>
			HERITAGE	= 2,
			/// <summary>
			/// トラップ
			/// </summary>
			TRAP		= 3,
			/// <summary>
			/// トラップ以外
			/// </summary>
			NO_TRAP		= 4,
			/// <summary>
			/// イベントID
			/// </summary>
			EVENT_ID	= 5,
			/// <summary>
			/// 足跡
			/// </summary>
			TRAIL		= 6,
			ELIMINATOR	= 7,
		};
	}

	/// <summary>
	/// Base for sub-skills used in battle. init runs the base init, then the subclass's parseValue,
	/// then requires a BattleScene with a non-null enemyBattle, and finally caches the locale
	/// master; any failure returns false. None of the sub-skills here queue pre- or post-tasks.
	/// </summary>
	private abstract class AbstractBattleSubSkillFunc : AbstractFunc {
		protected BattleScene _battleScene;
		protected EnemyBattle _enemyBattle;
		protected MasterLocaleDriver _masterLocale;

		protected AbstractBattleSubSkillFunc() : base() {
		}

		public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid) {

			if(!base.init(scene, invoker, target, values, effectiveCardUid)) {
				return false;
			}

			//パラメータ解析
			if(!parseValue(values)) {
				return false;
			}

			BattleScene battleScene = scene as BattleScene;
			if(battleScene == null) {
				return false;
			}
			this._battleScene = battleScene;
			this._enemyBattle = battleScene.enemyBattle;
			if(this._enemyBattle == null) {
				return false;
			}

			this._masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

			return true;
		}

		/// <summary>
		/// Default accepts any values; subclasses override it to read their own parameters. It runs
		/// before the scene check, so a parse failure fails init regardless of the scene.
		/// </summary>
		protected virtual bool parseValue(string[] values) {
			return true;
		}

		protected override bool addPreTasks(
			TaskSystem.Tasks tasks,
			GameSceneRoot scene,
			ISceneUnit invoker,
			Target target
		) {
			return false;
		}

		protected override bool addPostTasks(
			TaskSystem.Tasks tasks,
			GameSceneRoot scene,
			ISceneUnit invoker,
			Target target
		) {
			return false;
		}

		/// <summary>
		/// Default returns the message unchanged; subclasses replace their own placeholder.
		/// </summary>
		protected virtual string replaceMsg(string msg) {
			return msg;
		}
	}

	/// <summary>
	/// Base for reward-ratio sub-skills. values[0] is a ratio added to one of EnemyBattle's get
	/// ratios, and &lt;&lt;ratio&gt;&gt; in the message becomes that number.
	/// </summary>
	private abstract class AbstractBattleResultValueRatio : AbstractBattleSubSkillFunc {
		protected uint _ratio;

		protected AbstractBattleResultValueRatio() : base() {
		}

		protected override bool parseValue(string[] values) {
			if(!tryParseUInt(values, 0, out this._ratio)) {
				return false;
			}

			return true;
		}
		
		protected override string replaceMsg(string msg) {
			msg = msg.Replace("<<ratio>>", this._ratio.ToString());
			return msg;
		}
	}

	private class BattleResultBonusMoney : AbstractBattleResultValueRatio {
		public BattleResultBonusMoney() : base() {
		}
		
		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target) {
			// Adds rather than sets, so two uses with ratios 10 and 20 leave moneyGetRatio 30
			// above its earlier value. Every sub-skill overwrites executedSubSkillMessage, so the
			// message from the last one run is kept.
			this._enemyBattle.moneyGetRatio += this._ratio;

			string msg = this._masterLocale.get(LOCALE_CARD_SUBSKILL.BATTLE_RESULT_BONUS_MONEY).msg;
			this._enemyBattle.executedSubSkillMessage = replaceMsg(msg);
		}
	}

	private class BattleResultBonusExp : AbstractBattleResultValueRatio {
		public BattleResultBonusExp() : base() {
		}
		
		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target) {
			// Same accumulation as the money bonus, applied to the experience ratio.
			this._enemyBattle.expGetRatio += this._ratio;

			string msg = this._masterLocale.get(LOCALE_CARD_SUBSKILL.BATTLE_RESULT_BONUS_EXP).msg;
			this._enemyBattle.executedSubSkillMessage = replaceMsg(msg);
		}
	}

	private class BattleResultBonusLuck : AbstractBattleResultValueRatio {
		public BattleResultBonusLuck() : base() {
		}
		
		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target) {
			// Same accumulation as the money bonus, applied to the luck ratio.
			this._enemyBattle.luckGetRatio += this._ratio;

			string msg = this._masterLocale.get(LOCALE_CARD_SUBSKILL.BATTLE_RESULT_BONUS_LUCK).msg;
			this._enemyBattle.executedSubSkillMessage = replaceMsg(msg);
		}
	}

	/// <summary>
	/// Base for steals. _num is read from values[0] and is a percentage for money and luck.
	/// _fixedNum is the amount EnemyBattle reports back, which goes into the reward and the
	/// &lt;&lt;num&gt;&gt; placeholder. _player is read after the base init has set _battleScene.
	/// </summary>
	private abstract class AbstractSteal : AbstractBattleSubSkillFunc {
		protected uint _num;
		protected uint _fixedNum;
		protected Player _player;

		/// <summary>
		/// Tells addStealedItemNum which stealable item the subclass takes.
		/// </summary>
		protected abstract EnemyBattle.STEALABLE_ITEMS targetItem {
			get;
		}

		protected AbstractSteal() : base() {
		}
		
		public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid) {

			if(!base.init(scene, invoker, target, values, effectiveCardUid)) {
				return false;
			}

			this._player = this._battleScene.playerCtrl.player;

			return true;
		}
		
		protected override bool parseValue(string[] values) {
			if(!tryParseUInt(values, 0, out this._num)) {
				return false;
			}

			return true;
		}
		
		protected override string replaceMsg(string msg) {
			msg = msg.Replace("<<num>>", this._fixedNum.ToString());
			return msg;
		}
	}

	private class StealMoney : AbstractSteal {
		public StealMoney() : base() {
		}

		protected override EnemyBattle.STEALABLE_ITEMS targetItem {
			get {
				return EnemyBattle.STEALABLE_ITEMS.MONEY;
			}
		}

		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target) {
			uint enemyOrgMoney = this._enemyBattle.enemy.money;
			// Takes a percentage of the enemy's money, rounded up: 250 money with _num 10 gives
			// ceil(25.0) = 25, and 255 gives ceil(25.5) = 26. addStealedItemNum decides the final
			// amount, and the player receives that returned value, not stealingNum.
			uint stealingNum = (uint)Mathf.Ceil( (float)enemyOrgMoney * (float)this._num * 0.01f );
			this._fixedNum = this._enemyBattle.addStealedItemNum(this.targetItem, stealingNum);

			string msg = this._masterLocale.get(LOCALE_CARD_SUBSKILL.STEAL_MONEY).msg;
			this._enemyBattle.executedSubSkillMessage = replaceMsg(msg);

			PlayerCharacter chara = this._player.getCurrentPlayerCharacter();
			// The stolen money goes to the current character's temporary money.
			chara.addTempMoney(this._fixedNum);
		}
	}

	private class StealLuck : AbstractSteal {
		public StealLuck() : base() {
		}

		protected override EnemyBattle.STEALABLE_ITEMS targetItem {
			get {
				return EnemyBattle.STEALABLE_ITEMS.LUCK;
			}
		}

		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target) {
			uint enemyOrgMoney = this._enemyBattle.enemy.m.luck;
			// Uses the same rounded-up percentage as the money steal, applied to the enemy's luck.
			// The amount returned by addStealedItemNum is added to the current character's luck.
			uint stealingNum = (uint)Mathf.Ceil( (float)enemyOrgMoney * (float)this._num * 0.01f );
			this._fixedNum = this._enemyBattle.addStealedItemNum(this.targetItem, stealingNum);

			string msg = this._masterLocale.get(LOCALE_CARD_SUBSKILL.STEAL_LUCK).msg;
			this._enemyBattle.executedSubSkillMessage = replaceMsg(msg);

			this._player.getCurrentPlayerCharacter().addLuck(this._fixedNum, false);
		}
	}

	private class StealCard : AbstractSteal {
		protected MasterCard _stealedCard;

		public StealCard() : base() {
		}

		protected override EnemyBattle.STEALABLE_ITEMS targetItem {
			get {
				return EnemyBattle.STEALABLE_ITEMS.CARD;
			}
		}
		
		/// <summary>
		/// A card steal always asks for exactly one item, so values are ignored and _fixedNum is 1.
		/// The message uses &lt;&lt;card&gt;&gt; through the override below instead of
		/// &lt;&lt;num&gt;&gt;.
		/// </summary>
		protected override bool parseValue(string[] values) {
			this._num =1;
			this._fixedNum = this._num;
			return true;
		}

		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target) {
			// A zero return from EnemyBattle means the steal was not granted. The failure message
			// is then shown without looking at the drops.
			uint orgStealingNum = this._enemyBattle.addStealedItemNum(this.targetItem, this._num);

			//正常にカードを盗めなかった
			if(orgStealingNum == 0) {
				string failedMsg = this._masterLocale.get(LOCALE_CARD_SUBSKILL.STEAL_NO_CARD).msg;
				this._enemyBattle.executedSubSkillMessage = failedMsg;
				return;
			}

			Treasure[] drops = this._enemyBattle.enemy.drop.treasures;

			//ドロップアイテムは何も無い
			if(drops == null) {
				string failedMsg = this._masterLocale.get(LOCALE_CARD_SUBSKILL.STEAL_NO_CARD).msg;
				this._enemyBattle.executedSubSkillMessage = failedMsg;
				return;
			}

			//宝レアリティでフィルタリング
			List<Treasure.RANK> stealableRanks = Treasure.getStealableRanks();

			// Candidates are drop treasures of type CARD whose rank is in
			// Treasure.getStealableRanks(). For example, drops of one stealable card, one non-card
			// item and one card of another rank leave a single candidate.
			List<uint> stealableCardIds = new List<uint>();
			foreach(Treasure t in drops) {
				//(カード以外は弾く)
				if(t.item.treasureType != Treasure.TYPE.CARD) {
					continue;
				}

				//レアリティ
				if(!stealableRanks.Contains(t.rank)) {
					continue;
				}

				uint itemId = t.getItemId();
				stealableCardIds.Add(itemId);
			}
			
			//盗めるカードが無い
			if(stealableCardIds.Count == 0) {
				string failedMsg = this._masterLocale.get(LOCALE_CARD_SUBSKILL.STEAL_NO_CARD).msg;
				this._enemyBattle.executedSubSkillMessage = failedMsg;
				return;
			}

			//ランダムに取得するカードを決定
			uint stealingCardId = stealableCardIds.Rand();
			this._stealedCard = SingletonBase<DataManager>.getInstance().masterCard.get(stealingCardId);

			string msg = this._masterLocale.get(LOCALE_CARD_SUBSKILL.STEAL_CARD).msg;
			this._enemyBattle.executedSubSkillMessage = replaceMsg(msg);

			this._enemyBattle.stealedCards.Add(this._stealedCard);
		}
		
		/// <summary>
		/// Reads _stealedCard, which updateData sets just before calling this on the success path.
		/// </summary>
		protected override string replaceMsg(string msg) {
			msg = msg.Replace("<<card>>", this._stealedCard.name);
			return msg;
		}
	}

	/// <summary>
	/// Removes up to values[0] buffs from each target unit, chosen at random. The force-clear
	/// message is shown if any unit had a buff left to remove.
	/// </summary>
	private class ForceClearBuff : AbstractBattleSubSkillFunc {
		protected uint _clearNum;
		
		public ForceClearBuff() : base() {
		}
		
		protected override bool parseValue(string[] values) {
			if(!tryParseUInt(values, 0, out this._clearNum)) {
				return false;
			}

			return true;
		}

		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target) {
			//バフを解除したかどうか
			bool buffRemoved = false;
			foreach(ISceneUnit sceneUnit in target.units) {
				AbstractUnit unit = sceneUnit.unit;
				List<AbstractUnit.AbstractTurnContinueEffectParam> effs = unit.getBuffTurnContinueEffects();

				//特別にチェック：デバフだが、敵強化についてはバフ扱い
				if(unit.isCondition(AbstractUnit.CONDITION.ENEMY_BURST)) {
					AbstractUnit.ConditionParam condParam = unit.getConditionParam(AbstractUnit.CONDITION.ENEMY_BURST);
					effs.Remove(condParam);
				}
				
				if(effs.Count == 0) {
					continue;
				}

				//「誰かに対してバフ効果を解除した」フラグを立てる
				buffRemoved = true;

				//ランダムで効果を消して言う
				effs.Shuffle();

				//設定した値、もしくは所有エフェクト数の少ない方
				//こうすることでランダムにエフェクトを解除していける
				int removeLoopNum = Math.Min( (int)this._clearNum, effs.Count );
				// With _clearNum 2 and five shuffled effects, effs[0] and effs[1] are removed;
				// with only one effect, just that one goes.
				for(int i = 0; i<removeLoopNum; i++) {
					//前から削除していく
					//（エフェクトはシャッフル済み）
					AbstractUnit.AbstractTurnContinueEffectParam param = effs[i];

					// Conditions are removed by type and attribute tolerances by attribute. Any
					// other param type trips the assertion and is not removed.
					switch(param.paramType) {
					case AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.CONDITION:
						AbstractUnit.ConditionParam condParam = param as AbstractUnit.ConditionParam;
						Sys.assert(condParam != null, "condition is null");
						
						//条件を除去
						sceneUnit.unit.removeCondition(condParam.type);
						break;

					case AbstractUnit.AbstractTurnContinueEffectParam.PARAM_TYPE.ATTR_TOLERANCE:
						AbstractUnit.AttrParam attrParam = param as AbstractUnit.AttrParam;
						Sys.assert(attrParam != null, "condition is null");

						//効果を除去
						sceneUnit.unit.removeAttrTolerance(attrParam.attr);
						break;
					
					default:
						Sys.assert(false, "invalid param type.");
						break;
					}
				}
			}

			//バフを1回でも解除したら、特定メッセージを出力
			if(buffRemoved) {
				string msg = this._masterLocale.get(LOCALE_CARD_SUBSKILL.FORCE_CLEAR_BUFF).msg;
				this._enemyBattle.executedSubSkillMessage = msg;
			}
		}
	}

	/// <summary>
	/// Heals the invoker by a percentage of its maximum HP, read from values[0]. _healValue is kept
	/// so that replaceMsg can put it into &lt;&lt;heal&gt;&gt;.
	/// </summary>
	private class SubSkillHeal : AbstractBattleSubSkillFunc {
		protected uint _healValue;
		protected uint _healRatio;

		public SubSkillHeal() : base() {
		}

		public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid) {

			if(!base.init(scene, invoker, target, values, effectiveCardUid)) {
				return false;
			}
			
			//割合回復値のみ取得
			if(!tryParseUInt(values, 0, out this._healRatio)) {
				return false;
			}

			return true;
		}
		
		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target) {
			AbstractBattleUnitController controller = invoker as AbstractBattleUnitController;

			uint healBase = controller.unit.hpMax;
			// Rounded up: hpMax 300 with ratio 15 gives 45, and hpMax 101 with ratio 10 gives
			// ceil(10.1) = 11.
			this._healValue = (uint)Mathf.Ceil( (float)healBase * (float)this._healRatio * 0.01f );
			controller.receiveHeal(this._healValue);

			string msg = this._masterLocale.get(LOCALE_CARD_SUBSKILL.HEAL).msg;
			this._enemyBattle.executedSubSkillMessage = replaceMsg(msg);
		}
		
		protected override string replaceMsg(string msg) {
			msg = msg.Replace("<<heal>>", this._healValue.ToString());
			return msg;
		}
	}
	
	private partial class ShortenReloadTime : AbstractBattleSubSkillFunc {
		/// <summary>
		/// Turn count from values[0], shown in the message as &lt;&lt;turn&gt;&gt;.
		/// </summary>
		uint _turn;

		public ShortenReloadTime() {
		}

		public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid) {
			if(!base.init(scene, invoker, target, values, effectiveCardUid)) {
				return false;
			}

			//パラメータ解析
			if(!tryParseUInt(values, 0, out this._turn)) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Only a BattlePlayer invoker whose character is not cursed gets recoverReloadWait. In
		/// every other case, no message is set either.
		/// </summary>
		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target) {
			//バトル中はプレイヤーと連携
			BattlePlayer bp = invoker as BattlePlayer;
			if(bp == null) {
				return;
			}

			PlayerCharacter chara = bp.chara;

			//呪い中は無条件失敗
			if(chara.isCondition(AbstractUnit.CONDITION.CURSE)) {
				return;
			}

			//効果許可
			recoverReloadWait(chara);
			
			string msg = this._masterLocale.get(LOCALE_CARD_SUBSKILL.SHORTEN_RELOAD_TIME).msg;
			this._enemyBattle.executedSubSkillMessage = replaceMsg(msg);
		}
		
		protected override string replaceMsg(string msg) {
			msg = msg.Replace("<<turn>>", this._turn.ToString());
			return msg;
		}
	}
}
