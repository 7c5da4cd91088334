/*
 * Builds and tracks the character units shown in a base scene: the local player's character, extra
 * rankers, ranking rivals and passing players, each set on a place point taken from the point
 * root. init saves the scene references and then runs the creation steps in a fixed order. The
 * steps share a list of deployed character codes, so later steps skip characters already placed.
 * Each unit's load callback first creates its UI icon and then calls the caller's callback. update
 * and clear walk the collected unit list, and getUnit filters it by place-point type.
 */
using System;
using System.Collections.Generic;
using RUBPlayerUnit = RankersUnionBasePlayerUnit;

public class RankersUnionBasePlayer
{
	/// <summary>
	/// Holds the values for placing one extra ranker. init passes placePointId on as the subId that
	/// selects the place point.
	/// </summary>
	public class ExRankerParam
	{
		private uint _exRankerId;
		public uint exRankerId
		{
			get
			{
				return _exRankerId;
			}
		}

		private int _placePointId;
		public int placePointId
		{
			get
			{
				return _placePointId;
			}
		}

		private RankersUnionBaseExRankerUnit.TYPE _type;
		public RankersUnionBaseExRankerUnit.TYPE type
		{
			get
			{
				return _type;
			}
		}
		
		private uint _messageId;
		public uint messageId
		{
			get
			{
				return _messageId;
			}
		}

		public ExRankerParam(uint exRankerId, int placePointId, RankersUnionBaseExRankerUnit.TYPE type, uint messageId)
		{
			this._exRankerId = exRankerId;
			this._placePointId = placePointId;
			this._type = type;
			this._messageId = messageId;
		}
	}

	/// <summary>
	/// Every create method appends its unit here. Only clear removes entries, so units from
	/// repeated create calls build up.
	/// </summary>
	private List<IRankersUnionBasePlayerUnit> _units = new List<IRankersUnionBasePlayerUnit>();
	public List<IRankersUnionBasePlayerUnit> units
	{
		get
		{
			return this._units;
		}
	}

	/// <summary>
	/// The UI, camera, roots and point root are saved by init and read by every create method, so
	/// init must run before the public createExRanker.
	/// </summary>
	private RankersUnionBaseUI _ui;
	private RankersUnionBaseCamera _camera;
	private UnityEngine.Transform _charaRoot;
	private UnityEngine.Transform _iconRoot;
	private RankersUnionBaseCharacterPlacePointRoot _pointRoot;

	/// <summary>
	/// Steps run in this order: mine, extra rankers, then primary rival, other rivals and passing
	/// players once tutorial _ST_137 is complete. The returned list joins the points each step
	/// filled, in that order. A step that finds no point adds nothing. init does not call clear, so
	/// a second call adds to the existing units.
	/// </summary>
	public List<RankersUnionBaseCharacterPlacePoint> init(RankersUnionBaseUI ui, RankersUnionBaseCamera camera, UnityEngine.Transform charaRoot, UnityEngine.Transform iconRoot, RankersUnionBaseCharacterPlacePointRoot pointRoot, Action<IRankersUnionBasePlayerUnit> onLoadedModel, List<ExRankerParam> createExRankerParams)
	{
		this._ui = ui;
		this._camera = camera;
		this._charaRoot = charaRoot;
		this._iconRoot = iconRoot;
		this._pointRoot = pointRoot;
		// A null callback becomes a no-op, so every create step can call it without a null check.
		onLoadedModel = ((null != onLoadedModel) ? onLoadedModel : delegate(IRankersUnionBasePlayerUnit ctrl)
		{
		});
		DataManager dataManager = SingletonBase<DataManager>.getInstance();
		PlayerDriver player = dataManager.player;
		Player mine = player.getMine();
		PlayerCharacter currentPlayerCharacter = mine.getCurrentPlayerCharacter();
		PlayerTutorialState playerTutorialState = mine.playerTutorialState;
		// Shared by all steps: createMine fills it first, and the rival and passing steps read it
		// and add to it.
		List<string> deployedCharacterCodes = new List<string>();
		List<RankersUnionBaseCharacterPlacePoint> placedPoints = new List<RankersUnionBaseCharacterPlacePoint>();
		placedPoints.AddRange(this.createMine(mine, currentPlayerCharacter, deployedCharacterCodes, onLoadedModel));
		// An empty parameter list is handled like null and falls through to the single TIPS
		// ranker, which needs tutorial _IT_359 to be complete.
		if (null != createExRankerParams && 0 < createExRankerParams.Count)
		{
			foreach (RankersUnionBasePlayer.ExRankerParam current in createExRankerParams)
			{
				placedPoints.AddRange(this.createExRanker(onLoadedModel, current.type, new uint?(current.exRankerId), current.placePointId, current.messageId));
			}
		}
		else if (playerTutorialState.isComplete(TutorialDef.ID._IT_359))
		{
			placedPoints.AddRange(this.createExRanker(onLoadedModel, RankersUnionBaseExRankerUnit.TYPE.TIPS, null, 0, 0u));
		}
		if (playerTutorialState.isComplete(TutorialDef.ID._ST_137))
		{
			placedPoints.AddRange(this.createRankingRivalPrimary(mine, currentPlayerCharacter, deployedCharacterCodes, onLoadedModel));
			placedPoints.AddRange(this.createRankingRivalOther(mine, currentPlayerCharacter, deployedCharacterCodes, onLoadedModel));
			placedPoints.AddRange(this.createPassing(mine, currentPlayerCharacter, deployedCharacterCodes, onLoadedModel));
		}
		return placedPoints;
	}

	/// <summary>
	/// Wraps the typed callback as an interface callback. The loaded unit is passed on only when
	/// the callback is non-null and the unit casts to RankersUnionBaseExRankerUnit. The placed
	/// points that come back are dropped.
	/// </summary>
	public void createExRanker(uint exRankerId, Action<RankersUnionBaseExRankerUnit> onLoadedModel, RankersUnionBaseExRankerUnit.TYPE type, int subId = 0, uint messageId = 0u)
	{
		this.createExRanker(delegate(IRankersUnionBasePlayerUnit unit)
		{
			if (null == onLoadedModel)
			{
				return;
			}
			RankersUnionBaseExRankerUnit rankersUnionBaseExRankerUnit = unit as RankersUnionBaseExRankerUnit;
			if (null == rankersUnionBaseExRankerUnit)
			{
				return;
			}
			onLoadedModel(rankersUnionBaseExRankerUnit);
		}, type, new uint?(exRankerId), subId, messageId);
	}

	/// <summary>
	/// Each unit is destroyed and then unloaded before the list is emptied.
	/// </summary>
	public void clear()
	{
		foreach (IRankersUnionBasePlayerUnit current in this._units)
		{
			current.destroy();
			current.unload();
		}
		this._units.Clear();
	}

	/// <summary>
	/// A unit is kept when the bit for its place point's type is set in types. Results keep the
	/// order in which units were created, and the list is empty when nothing matches.
	/// </summary>
	public List<IRankersUnionBasePlayerUnit> getUnit(EnumBit32<RankersUnionBaseCharacterPlacePoint.TYPE> types)
	{
		List<IRankersUnionBasePlayerUnit> list = new List<IRankersUnionBasePlayerUnit>();
		foreach (IRankersUnionBasePlayerUnit current in this._units)
		{
			if (types.isUp(current.point.type))
			{
				list.Add(current);
			}
		}
		return list;
	}

	/// <summary>
	/// Passes update on to each unit in the order the units were created.
	/// </summary>
	public void update()
	{
		foreach (IRankersUnionBasePlayerUnit current in this._units)
		{
			current.update();
		}
	}

	/// <summary>
	/// With no MINE point this returns an empty list and records no codes, so later duplicate
	/// checks will not exclude the player's characters.
	/// </summary>
	private List<RankersUnionBaseCharacterPlacePoint> createMine(Player player, PlayerCharacter character, List<string> deployedCharacterCodes, Action<IRankersUnionBasePlayerUnit> onLoadedModel)
	{
		List<RankersUnionBaseCharacterPlacePoint> placedPoints = new List<RankersUnionBaseCharacterPlacePoint>();
		List<RankersUnionBaseCharacterPlacePoint> minePoints = new List<RankersUnionBaseCharacterPlacePoint>(this._pointRoot.getPoints(RankersUnionBaseCharacterPlacePoint.TYPE.MINE));
		if (minePoints.Count <= 0)
		{
			return placedPoints;
		}
		RUBPlayerUnit rUBPlayerUnit = new RUBPlayerUnit(player, character, new AbstractRankersUnionBasePlayerUnit<RUBPlayerUnit>.Callback(this._ui.onClickCharacter));
		// One MINE point is picked through Rand, and the other MINE points stay unused.
		RankersUnionBaseCharacterPlacePoint rankersUnionBaseCharacterPlacePoint = minePoints.Rand<RankersUnionBaseCharacterPlacePoint>();
		placedPoints.Add(rankersUnionBaseCharacterPlacePoint);
		// The icon is created before the caller's callback runs, so the callback can rely on the
		// icon existing.
		rUBPlayerUnit.init(this._charaRoot, rankersUnionBaseCharacterPlacePoint, delegate(RUBPlayerUnit playerCtrl)
		{
			this._ui.createIconPlayer(playerCtrl, this._iconRoot, this._camera);
			onLoadedModel(playerCtrl);
		});
		this._units.Add(rUBPlayerUnit);
		// Every enabled character of the player is marked as deployed, not only the current one.
		foreach (AbstractCharacter current in player.getEnableCharacters())
		{
			deployedCharacterCodes.Add(current.characterCode);
		}
		return placedPoints;
	}

	/// <summary>
	/// With an id, this asks for EX_RANKER points filtered by id and subId, re-checks both values
	/// on each result and takes the first match. Without an id, it picks one EX_RANKER point with
	/// the given subId through Rand. When no point is found it returns an empty list and creates no
	/// unit. It never touches the deployed codes.
	/// </summary>
	private List<RankersUnionBaseCharacterPlacePoint> createExRanker(Action<IRankersUnionBasePlayerUnit> onLoadedModel, RankersUnionBaseExRankerUnit.TYPE type, uint? exRankerId = null, int subId = 0, uint messageId = 0u)
	{
		List<RankersUnionBaseCharacterPlacePoint> placedPoints = new List<RankersUnionBaseCharacterPlacePoint>();
		RankersUnionBaseCharacterPlacePoint rankersUnionBaseCharacterPlacePoint = null;
		if (exRankerId.HasValue)
		{
			uint value = exRankerId.Value;
			List<RankersUnionBaseCharacterPlacePoint> points = this._pointRoot.getPoints(RankersUnionBaseCharacterPlacePoint.TYPE.EX_RANKER, new int?((int)value), new int?(subId));
			foreach (RankersUnionBaseCharacterPlacePoint current in points)
			{
				if (current.id == value)
				{
					if (current.subId == subId)
					{
						rankersUnionBaseCharacterPlacePoint = current;
						break;
					}
				}
			}
		}
		else
		{
			List<RankersUnionBaseCharacterPlacePoint> exRankerPoints = this._pointRoot.getPoints(RankersUnionBaseCharacterPlacePoint.TYPE.EX_RANKER, null, new int?(subId));
			if (0 < exRankerPoints.Count)
			{
				rankersUnionBaseCharacterPlacePoint = exRankerPoints.Rand<RankersUnionBaseCharacterPlacePoint>();
			}
		}
		if (null == rankersUnionBaseCharacterPlacePoint)
		{
			return placedPoints;
		}
		placedPoints.Add(rankersUnionBaseCharacterPlacePoint);
		// Master data is looked up by the chosen point's id. In the id path that id equals
		// exRankerId.
		MasterExRanker dat = SingletonBase<DataManager>.getInstance().masterExRanker.get((uint)rankersUnionBaseCharacterPlacePoint.id);
		Action<RankersUnionBaseExRankerUnit> onClickCallback = new Action<RankersUnionBaseExRankerUnit>(this._ui.onClickExRankerSecretary);
		// A message id of 0 keeps the secretary click handler. Any other value, for example 5,
		// routes clicks to the tutorial handler.
		if (0u != messageId)
		{
			onClickCallback = new Action<RankersUnionBaseExRankerUnit>(this._ui.onClickTutorialExRanker);
		}
		// Unlike the other units, this one receives the root and point in its constructor instead
		// of through init.
		this._units.Add(new RankersUnionBaseExRankerUnit(dat, this._charaRoot, rankersUnionBaseCharacterPlacePoint, delegate(RankersUnionBaseExRankerUnit exRankerCtrl)
		{
			this._ui.createExRankerIcon(exRankerCtrl, this._iconRoot, this._camera, type);
			onLoadedModel(exRankerCtrl);
		}, onClickCallback, type, messageId));
		return placedPoints;
	}

	/// <summary>
	/// Each guard returns an empty list: no PRIMARY_RIVAL point, no primary ranking, the character
	/// not in that ranking, no current season, no rival code, or a code unknown to the player
	/// driver.
	/// </summary>
	private List<RankersUnionBaseCharacterPlacePoint> createRankingRivalPrimary(Player player, PlayerCharacter character, List<string> deployedCharacterCodes, Action<IRankersUnionBasePlayerUnit> onLoadedModel)
	{
		List<RankersUnionBaseCharacterPlacePoint> placedPoints = new List<RankersUnionBaseCharacterPlacePoint>();
		List<RankersUnionBaseCharacterPlacePoint> primaryRivalPoints = new List<RankersUnionBaseCharacterPlacePoint>(this._pointRoot.getPoints(RankersUnionBaseCharacterPlacePoint.TYPE.PRIMARY_RIVAL));
		if (primaryRivalPoints.Count <= 0)
		{
			return placedPoints;
		}
		MasterRanking primaryRanking = player.primaryRanking;
		if (null == primaryRanking)
		{
			return placedPoints;
		}
		if (!character.isExistRanking(primaryRanking.rankingId))
		{
			return placedPoints;
		}
		DataManager dataManager = SingletonBase<DataManager>.getInstance();
		RankingDriver ranking = dataManager.ranking;
		if (!ranking.isExistCurrentSeason())
		{
			return placedPoints;
		}
		RankingSeason currentSeason = ranking.getCurrentSeason();
		AbstractCharacter.MyRanking myRanking = character.getRanking(primaryRanking.rankingId);
		// The upper rival is preferred. For example, an upper code of "" and a lower code of "X"
		// gives "X".
		string rivalCode = myRanking.upperRivalCode;
		if (string.IsNullOrEmpty(rivalCode))
		{
			rivalCode = myRanking.lowerRivalCode;
		}
		if (string.IsNullOrEmpty(rivalCode))
		{
			return placedPoints;
		}
		PlayerDriver playerDriver = dataManager.player;
		if (!playerDriver.isExist(rivalCode))
		{
			return placedPoints;
		}
		// The same code is used to fetch the rival player and the character within that player.
		AbstractPlayer abstractPlayer = playerDriver.get(rivalCode);
		AbstractCharacter rankingPush = abstractPlayer.findCharacterByCode(rivalCode);
		RankersUnionBaseRankingRivalPushingUnit rankersUnionBaseRankingRivalPushingUnit = new RankersUnionBaseRankingRivalPushingUnit(abstractPlayer, rankingPush, currentSeason, primaryRanking.rankingId, new AbstractRankersUnionBasePlayerUnit<RankersUnionBaseRankingRivalPushingUnit>.Callback(this._ui.onClickPuchRankingRival));
		RankersUnionBaseCharacterPlacePoint rankersUnionBaseCharacterPlacePoint = primaryRivalPoints.Rand<RankersUnionBaseCharacterPlacePoint>();
		placedPoints.Add(rankersUnionBaseCharacterPlacePoint);
		rankersUnionBaseRankingRivalPushingUnit.init(this._charaRoot, rankersUnionBaseCharacterPlacePoint, delegate(RankersUnionBaseRankingRivalPushingUnit rivalCtrl)
		{
			this._ui.createIconPushRankingRival(rivalCtrl, this._iconRoot, this._camera);
			onLoadedModel(rivalCtrl);
		});
		this._units.Add(rankersUnionBaseRankingRivalPushingUnit);
		// The code is recorded without a prior duplicate check, so the later rival and passing
		// steps skip this rival.
		deployedCharacterCodes.Add(rivalCode);
		return placedPoints;
	}

	/// <summary>
	/// Walks master rankings in the order getAllSortedDispId gives and skips the primary ranking.
	/// Each chosen point is removed from the pool, so no point is used twice. For example, with 2
	/// OTHER_RIVAL points and three eligible rankings with distinct rivals, the first two rankings
	/// get units and the third iteration returns. A rival that is already deployed is skipped
	/// without using a point.
	/// </summary>
	private List<RankersUnionBaseCharacterPlacePoint> createRankingRivalOther(Player player, PlayerCharacter character, List<string> deployedCharacterCodes, Action<IRankersUnionBasePlayerUnit> onLoadedModel)
	{
		List<RankersUnionBaseCharacterPlacePoint> placedPoints = new List<RankersUnionBaseCharacterPlacePoint>();
		List<RankersUnionBaseCharacterPlacePoint> otherRivalPoints = new List<RankersUnionBaseCharacterPlacePoint>(this._pointRoot.getPoints(RankersUnionBaseCharacterPlacePoint.TYPE.OTHER_RIVAL));
		if (otherRivalPoints.Count <= 0)
		{
			return placedPoints;
		}
		DataManager dataManager = SingletonBase<DataManager>.getInstance();
		RankingDriver ranking = dataManager.ranking;
		if (!ranking.isExistCurrentSeason())
		{
			return placedPoints;
		}
		RankingSeason currentSeason = ranking.getCurrentSeason();
		PlayerDriver playerDriver = dataManager.player;
		// The primary ranking is identified here by primaryRankingId, while the primary step reads
		// primaryRanking.
		uint primaryRankingId = player.primaryRankingId;
		foreach (MasterRanking current in dataManager.masterRanking.getAllSortedDispId())
		{
			// Checked at the top of each iteration, so the walk stops as soon as the pool is
			// empty.
			if (otherRivalPoints.Count <= 0)
			{
				return placedPoints;
			}
			if (current.rankingId != primaryRankingId)
			{
				if (character.isExistRanking(current.rankingId))
				{
					AbstractCharacter.MyRanking myRanking = character.getRanking(current.rankingId);
					string rivalCode = myRanking.upperRivalCode;
					if (string.IsNullOrEmpty(rivalCode))
					{
						rivalCode = myRanking.lowerRivalCode;
					}
					if (!string.IsNullOrEmpty(rivalCode))
					{
						if (playerDriver.isExist(rivalCode))
						{
							AbstractPlayer abstractPlayer = playerDriver.get(rivalCode);
							// A rival code already placed, including one placed for an earlier
							// ranking in this loop, is skipped.
							if (!deployedCharacterCodes.Contains(rivalCode))
							{
								AbstractCharacter rankingPush = abstractPlayer.findCharacterByCode(rivalCode);
								RankersUnionBaseCharacterPlacePoint rankersUnionBaseCharacterPlacePoint = otherRivalPoints.Rand<RankersUnionBaseCharacterPlacePoint>();
								otherRivalPoints.Remove(rankersUnionBaseCharacterPlacePoint);
								placedPoints.Add(rankersUnionBaseCharacterPlacePoint);
								RankersUnionBaseRankingRivalOtherUnit rankersUnionBaseRankingRivalOtherUnit = new RankersUnionBaseRankingRivalOtherUnit(abstractPlayer, rankingPush, currentSeason, current.rankingId, new AbstractRankersUnionBasePlayerUnit<RankersUnionBaseRankingRivalOtherUnit>.Callback(this._ui.onClickRankingRivalOther));
								rankersUnionBaseRankingRivalOtherUnit.init(this._charaRoot, rankersUnionBaseCharacterPlacePoint, delegate(RankersUnionBaseRankingRivalOtherUnit rivalCtrl)
								{
									this._ui.createIconOtherRankingRival(rivalCtrl, this._iconRoot, this._camera);
									onLoadedModel(rivalCtrl);
								});
								this._units.Add(rankersUnionBaseRankingRivalOtherUnit);
								deployedCharacterCodes.Add(rivalCode);
							}
						}
					}
				}
			}
		}
		return placedPoints;
	}

	/// <summary>
	/// Walks every player held by the player driver, in the order of its value collection, and uses
	/// the character at index 0 as that player's main character. Players whose main character code
	/// is already deployed are skipped. Each placed player takes one point out of the pool. For
	/// example, with 3 PASSING points and 5 eligible players, the first three get units and the
	/// fourth iteration returns.
	/// </summary>
	private List<RankersUnionBaseCharacterPlacePoint> createPassing(Player player, PlayerCharacter character, List<string> deployedCharacterCodes, Action<IRankersUnionBasePlayerUnit> onLoadedModel)
	{
		List<RankersUnionBaseCharacterPlacePoint> placedPoints = new List<RankersUnionBaseCharacterPlacePoint>();
		List<RankersUnionBaseCharacterPlacePoint> passingPoints = new List<RankersUnionBaseCharacterPlacePoint>(this._pointRoot.getPoints(RankersUnionBaseCharacterPlacePoint.TYPE.PASSING));
		if (passingPoints.Count <= 0)
		{
			return placedPoints;
		}
		DataManager dataManager = SingletonBase<DataManager>.getInstance();
		PlayerDriver playerDriver = dataManager.player;
		foreach (AbstractPlayer current in playerDriver.getAll().Values)
		{
			if (passingPoints.Count <= 0)
			{
				return placedPoints;
			}
			AbstractCharacter mainCharacter = current.getCharacter(0u);
			if (!deployedCharacterCodes.Contains(mainCharacter.characterCode))
			{
				RankersUnionBaseCharacterPlacePoint rankersUnionBaseCharacterPlacePoint = passingPoints.Rand<RankersUnionBaseCharacterPlacePoint>();
				passingPoints.Remove(rankersUnionBaseCharacterPlacePoint);
				placedPoints.Add(rankersUnionBaseCharacterPlacePoint);
				RankersUnionBasePassingUnit rankersUnionBasePassingUnit = new RankersUnionBasePassingUnit(current, mainCharacter, new AbstractRankersUnionBasePlayerUnit<RankersUnionBasePassingUnit>.Callback(this._ui.onClickPassing));
				rankersUnionBasePassingUnit.init(this._charaRoot, rankersUnionBaseCharacterPlacePoint, delegate(RankersUnionBasePassingUnit passingCtrl)
				{
					this._ui.createIconPassing(passingCtrl, this._iconRoot, this._camera);
					onLoadedModel(passingCtrl);
				});
				this._units.Add(rankersUnionBasePassingUnit);
				// Recording the code stops a later player with the same main character code from
				// taking a second point.
				deployedCharacterCodes.Add(mainCharacter.characterCode);
			}
		}
		return placedPoints;
	}
}
