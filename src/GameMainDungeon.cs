/*
 * Builds the playable map of one dungeon floor from the player's saved floor data. Point, link and
 * decoration objects are kept in hashtables keyed by their ids. The decoy effects, route and area
 * searches, touch hit tests, style materials and extra 2D/3D scene prefabs all work on those
 * tables. init creates the objects and puts a small load state machine into MAIN; update polls it
 * each frame until the objects, the effect material and the extra prefabs have loaded. onLoaded
 * must come after that, because it builds the material caches from the loaded effect material and
 * renderers; destroy releases everything again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class GameMainDungeon : IGameMainController
{
	/// <summary>
	/// Loaded asynchronously in init; its shader and properties are the template for every EFFECT
	/// style material built in cacheOpenedMaterial and cacheClosedMaterial.
	/// </summary>
	private const string FLOOR_HIGHLIGHT_MATERIAL_PATH = "Materials/DungeonFloorHighlight";
	/// <summary>
	/// Joins a material name and a level into an EFFECT cache key, so a material named Floor at
	/// level 2 is stored and looked up as Floor_level_2.
	/// </summary>
	private const string RELATION_LEVEL_ATTACH_STR = "_level_";
	/// <summary>
	/// Tint given to the DARKNESS copies of materials on opened point objects, links and
	/// decorations.
	/// </summary>
	private static readonly Color OPENED_DARKNESS_MATERIAL_COLOR = new Color(0.3f, 0.3f, 0.3f);
	/// <summary>
	/// Tint given to the HIGHLIGHT copies of materials on closed point objects.
	/// </summary>
	private static readonly Color CLOSED_HIGHLIGHT_MATERIAL_COLOR = new Color(0.74f, 0.74f, 0.74f);
	/// <summary>
	/// Resource paths loaded instead of the master data's 2D prefabs while the player is escaping;
	/// each one is cloned under the scene object.
	/// </summary>
	private static readonly string[] ESCAPE_ADDITIVE_2D_PREFABS = new string[] {
		"Common/Common_SandStorm_Imgae",
		"Common/Common_SandStorm_Filter",
	};
	/// <summary>
	/// Resource paths loaded instead of the master data's 3D prefabs while escaping; the clones go
	/// under a root object parented to the camera.
	/// </summary>
	private static readonly string[] ESCAPE_ADDITIVE_3D_PREFABS = new string[] {
		"ef_f_fall_rock/ef_f_fall_rock",
	};
	/// <summary>
	/// Local position given to each escape 3D clone inside the camera-parented root.
	/// </summary>
	private static readonly Vector3 ESCAPE_ADDITIVE_3D_PREFAB_POS_OFFSET = new Vector3(0f, -150f, 500f);
	/// <summary>
	/// One color per level 0 to 3; the EFFECT material loops index this array by level, so it needs
	/// at least four entries.
	/// </summary>
	private static readonly Color[] EFFECT_COLORS = new Color[] {
		new Color(0.259f, 0.831f, 0.867f),
		new Color(0.847f, 0.361f, 0.808f),
		new Color(1.000f, 0.549f, 0.000f),
		new Color(0.835f, 0.286f, 0.286f),
	};
	/// <summary>
	/// Styles whose cache keys carry the level suffix; setMaterial appends the suffix only for
	/// these, and only EFFECT is listed.
	/// </summary>
	private static readonly List<STYLE> RELATION_LEVEL_STYLE = new List<STYLE> {
		STYLE.EFFECT,
	};
	/// <summary>
	/// Added to the point position when the decoy loop effect is emitted in createDecoyModel.
	/// </summary>
	private static readonly Vector3 DECOY_POS_OFFSET = new Vector3(0f, 350f, 0f);
	private static readonly Vector3 DECOY_SCALE_OFFSET = new Vector3(2f, 2f, 2f);

	/// <summary>
	/// Decides whether a path or point is recorded; searchRoute passes the 1-based route length,
	/// searchArea the breadth-first step.
	/// </summary>
	public delegate bool CheckAddRoute(GameMainDungeonPoint point, uint step);
	/// <summary>
	/// Returning true skips the point and stops the search from passing through it; searchRoute
	/// passes the route length before the point is added (0 for the first neighbor), searchArea the
	/// step at which it is reached.
	/// </summary>
	public delegate bool CheckIgnoreRoute(GameMainDungeonPoint point, uint step);

	/// <summary>
	/// The integer value of each style indexes the _openedMaterials and _closedMaterials arrays, so
	/// reordering or adding values changes those indices.
	/// </summary>
	public enum STYLE {
		DEFAULT,
		HIGHLIGHT,
		DARKNESS,
		EFFECT,
	}

	/// <summary>
	/// Only MAIN has a state with entry and execute handlers; INIT and LOADED are passive markers.
	/// </summary>
	private enum LOAD_SEQ {
		INIT,
		MAIN,
		LOADED,
	}

	/// <summary>
	/// Owner scene, set in init and used to reach the player, camera and object roots.
	/// </summary>
	private GameMainScene _scene;
	/// <summary>
	/// Dungeon and floor are read from the player's character in init; the floor's decoy list is
	/// the saved decoy state that this class edits.
	/// </summary>
	private Dungeon _dungeon;
	private CharacterDungeonFloor _floor;

	// ダンジョンを構成する各要素を格納する。
	private Hashtable _points;
	/// <summary>
	/// Keyed by link id; null until createLinks runs and again after destroyLinks.
	/// </summary>
	private Hashtable _links;
	/// <summary>
	/// Keyed by decoration id; left as an empty table when the floor has no decoration dictionary.
	/// </summary>
	private Hashtable _decorations;

	// 各要素のマテリアルを格納する。
	// 添え字にSTYLEの値を使う。
	private Hashtable[] _openedMaterials;
	/// <summary>
	/// Same layout as _openedMaterials, but filled only from the renderers of point closedObj
	/// objects.
	/// </summary>
	private Hashtable[] _closedMaterials;

	/// <summary>
	/// Only ids in these lists are tested by hitTestPoint and hitTestLink, in list order; callers
	/// replace them to control which objects react to touches.
	/// </summary>
	private List<uint> _hitTestPointIdList = new List<uint>();
	private List<uint> _hitTestLinkIdList = new List<uint>();
	private FSMSystem _loadSeq = new FSMSystem();
	/// <summary>
	/// Mean position of all points, computed in init; stays zero when there are no points.
	/// </summary>
	private Vector3 _dungeonCenter = Vector3.zero;

	// デコイ情報を格納する。
	private uint _decoyId;
	/// <summary>
	/// Decoy id to loop effect handle; _decoyId holds the largest id seen so createDecoy can hand
	/// out the next one.
	/// </summary>
	private Dictionary<uint, IHandle> _decoys = new Dictionary<uint, IHandle>();

	/// <summary>
	/// Tween players from the extra 2D prefabs; played out in clearAdditivePrefabs and hidden or
	/// shown on scene push and pop.
	/// </summary>
	private List<TweenersPlayer> _additive2DObjAnims = new List<TweenersPlayer>();
	/// <summary>
	/// Extra 3D objects destroyed in clearAdditivePrefabs, including the escape root whose children
	/// are the escape clones.
	/// </summary>
	private List<GameObject> _additive3DObjs = new List<GameObject>();
	/// <summary>
	/// Every resource handle from the extra prefab loads; isLoadedAdditives waits on all of them
	/// and clearAdditivePrefabs unloads them.
	/// </summary>
	private List<IHandle> _additiveHdls = new List<IHandle>();

	/// <summary>
	/// Reused by setMaterial to build cache keys; its length is reset before each key.
	/// </summary>
	private StringBuilder _strBuild = new StringBuilder();

	private Material _styleEffectMaterial;
	private IHandle _styleEffMatHdl;

	/// <summary>
	/// Range of point levels, narrowed in createPoints; destroyPoints resets the bounds to 3 and 0
	/// before each rebuild.
	/// </summary>
	private uint _lowestLevel = 3u;
	private uint _highestLevel;

	/// <summary>
	/// Per move point, the point ids its darkness area covers; filled by
	/// setEffectPointsWithConditionOnMove and read by updatePlayerConditionEffectOnMove.
	/// </summary>
	private Dictionary<uint, List<uint>> _darknessPointIds = new Dictionary<uint, List<uint>>();
	/// <summary>
	/// Same as _darknessPointIds, for the torch condition.
	/// </summary>
	private Dictionary<uint, List<uint>> _torchPointIds = new Dictionary<uint, List<uint>>();

	public GameMainDungeon()
	{
		// MAIN's entry handler starts the extra prefab loads and its execute handler polls until
		// every load has finished.
		_loadSeq.init(new Dictionary<LOAD_SEQ, FSMState>
		{
			{ LOAD_SEQ.INIT, null },
			{ LOAD_SEQ.MAIN, new FSMState(entryLoadMain, execLoadMain, null) },
			{ LOAD_SEQ.LOADED, null },
		});
	}

	public GameMainScene scene { get { return _scene; } }
	public Dungeon dungeon { get { return _dungeon; } }
	public CharacterDungeonFloor floor { get { return _floor; } }
	public List<uint> hitTestPointIdList { get { return _hitTestPointIdList; } set { _hitTestPointIdList = value; } }
	public List<uint> hitTestLinkIdList { get { return _hitTestLinkIdList; } set { _hitTestLinkIdList = value; } }
	public Vector3 dungeonCenter { get { return _dungeonCenter; } }
	public uint lowestLevel { get { return _lowestLevel; } }
	public uint highestLevel { get { return _highestLevel; } }

	/// <summary>
	/// Order matters: points must exist before the decoy loop below, which looks them up with
	/// getPoint, and before the center is averaged.
	/// </summary>
	public void init(GameMainScene scene)
	{
		_scene = scene;

		PlayerCharacter chara = scene.unitCtrl.playerCtrl.chara;
		_dungeon = chara.getPlayingDungeon();
		_floor = chara.getPlayingDungeonFloor();

		createPoints();
		createLinks();
		createDecorations();

		// 生成したポイントの内容でシーン開始に備える。
		// エフェクトやテーブルはデフォルトオブジェクトを使うので、セット可能になったら即処理を進める。
		_loadSeq.setState(LOAD_SEQ.MAIN);

		// Rebuilds saved decoys: each gets its loop effect and icon again, and _decoyId ends at
		// the largest saved id so a new decoy never reuses one.
		foreach (CharacterDungeonFloor.DecoyData decoy in _floor.decoys) {
			createDecoyModel(decoy.id, _floor.getPoint(decoy.pointId));
			if (_decoyId < decoy.id) {
				_decoyId = decoy.id;
			}

			GameMainDungeonPoint point = getPoint(decoy.pointId);
			point.updateIcon(decoy, true);
		}

		// ダンジョン全体の中心を求める。
		_dungeonCenter = Vector3.zero;
		if (_points != null) {
			int pointCount = _points.Count;
			if (0 != pointCount) {
				Vector3 center = Vector3.zero;
				actAllPoints((GameMainDungeonPoint point) => {
					center += point.data.data.pos;
				});
				// Example: two points at (0,0,0) and (10,0,20) give a center of (5,0,10).
				_dungeonCenter = center/(float)pointCount;
			}
		}

		// マテリアル操作用情報をロード。
		_styleEffMatHdl = ResourceManager.getInstance().loadAsync<Material>(PathDef.PACK_TYPE.COMMON, FLOOR_HIGHLIGHT_MATERIAL_PATH, null, ResourceManager.IMPORTANCE.HIGH, NetworkRequest.PRIORITY.LOW0);
	}

	public void update()
	{
		// Runs MAIN's execute handler each frame until loading completes.
		_loadSeq.execute();

		// Decoy timers grow by frame time here, and addProgressTurnDecoyTasks removes decoys whose
		// time has reached their limit.
		updateDecoyTime();

		actAllPoints((GameMainDungeonPoint point) => {
			point.update();
		});
		actAllLinks((GameMainDungeonLink link) => {
			link.update();
		});
	}

	/// <summary>
	/// Decoy expiry is queued before the event refresh; the result of addProgressTurnDecoyTasks is
	/// ignored, so this always returns true.
	/// </summary>
	public bool addProgressTurnTasks(ITaskHolder tasks)
	{
		addProgressTurnDecoyTasks(tasks);
		addRefreshEventTasks(tasks);
		return true;
	}

	public bool addRefreshEventTasks(ITaskHolder tasks)
	{
		// All point refreshes run side by side inside one parallel TaskSystem, which goes into the
		// holder as a single task.
		TaskSystem parallel = new TaskSystem();
		actAllPoints((GameMainDungeonPoint point) => {
			// Declared inside the per-point lambda, so each task gets its own flag, set by that
			// point's refresh callback.
			bool isEnd = false;
			parallel.add(new Task(
				() => {
					point.refreshEvent(false, true, () => { isEnd = true; });
				},
				() => {
					if (isEnd) {
						return TaskSystem.RESULT.SUCCEED;
					}
					return TaskSystem.RESULT.RUN;
				}
			));
		});
		tasks.add(parallel);
		return true;
	}

	public void destroy()
	{
		// Links, points and decorations go first, then the extra prefabs, decoy effects and
		// material handle.
		destroyLinks();
		destroyPoints();
		destroyDecorations();

		clearAdditivePrefabs();

		EffectManager effMgr = EffectManager.getInstance();
		if (null != effMgr) {
			// Decoy handles are stopped and cleared only when the effect manager still exists.
			foreach (IHandle hdl in _decoys.Values) {
				effMgr.stop(hdl);
			}
			_decoys.Clear();
		} 

		ResourceManager rsrcMgr = ResourceManager.getInstance();
		if (null != rsrcMgr) {
			_styleEffectMaterial = null;
			if (null != _styleEffMatHdl) {
				rsrcMgr.unload(_styleEffMatHdl);
				_styleEffMatHdl = null;
			}
		}
	}

	public bool isFinishedLoading()
	{
		// True only when the current state is LOADED; execLoadMain calls fsm.next once every load
		// has finished.
		LOAD_SEQ state = _loadSeq.getCurState<LOAD_SEQ>();
		return (LOAD_SEQ.LOADED == state);
	}

	public bool isFinishedLoadingPoints()
	{
		if (null == _points) return false;
		// False before createPoints has run; otherwise true when findPoint finds no point that is
		// still loading.
		return (null == findPoint((GameMainDungeonPoint point) => { return !point.isFinishedLoading(); }));
	}

	public bool isFinishedLoadingLinks()
	{
		if (null == _links) return false;
		return (null == findLink((GameMainDungeonLink link) => { return !link.isFinishedLoading(); }));
	}

	public bool isFinishedLoadingDecorations()
	{
		if (null == _decorations) return false;
		return (null == findDecoorations((GameMainDungeonDecoration decoration) => { return !decoration.isFinishedLoading(); }));
	}

	/// <summary>
	/// Must follow the load sequence: cacheMaterial reads the effect material through
	/// _styleEffMatHdl and the renderers of the loaded objects.
	/// </summary>
	public void onLoaded()
	{
		// マテリアルをキャッシュ。
		cacheMaterial();

		actAllPoints((GameMainDungeonPoint point) => {
			point.onLoaded();
		});

		PlayerCharacter player = _scene.unitCtrl.playerCtrl.player.getCurrentPlayerCharacter();
		CharacterDungeonFloor curFloor = player.getPlayingDungeonFloor();
		Dungeon dungeon = player.getPlayingDungeon();

		// Next-floor data comes from the player's current character, while existNextFloor compares
		// the id after this object's floor with the master floor count.
		DungeonFloor nextFloor = dungeon.getNextFloor(curFloor.data.floorId);
		bool existNextFloor = ((dungeon.getNextFloorId(floor.data.floorId) <= dungeon.m.floorCount));

		// With no next floor nothing is required and the release flag stays true.
		bool isRequired = false;
		bool isRequireReleased = true;
		if (nextFloor != null) {
			var requires = nextFloor.getRequires();
			isRequired = (requires.Count > 0);

			// One requirement that is disabled or whose dungeon is not released marks the goal as
			// not released. Example: two requirements with the second not released give isRequired
			// true and a second initGoal argument of false.
			foreach (DungeonRequire require in requires) {
				if (false == require.isEnabled || false == require.isDungeonReleased) {
					isRequireReleased = false;
					break;
				}
			}
		}

		actAllPoints((GameMainDungeonPoint point) => {
			point.initGoal(isRequired, isRequired && isRequireReleased, !existNextFloor);
			// updateRealPlayerProd runs only for points where findGoalPoint returns a point.
			GameMainDungeonPoint goal = point.findGoalPoint();
			if (null == goal) return;
			point.updateRealPlayerProd();
		});
	}

	// ダンジョンを構成する、各ポイントの処理を実行する。
	public void actAllPoints(System.Action<GameMainDungeonPoint> act)
	{
		// Does nothing before createPoints or after destroyPoints, when _points is null.
		if (null == _points) return;
		_points.forEachValues<GameMainDungeonPoint>(act);
	}

	// ダンジョンを構成する、各リンクの処理を実行する。
	public void actAllLinks(System.Action<GameMainDungeonLink> act)
	{
		if (null == _links) return;
		_links.forEachValues<GameMainDungeonLink>(act);
	}

	// ダンジョンを構成する、各装飾品の処理を実行する。
	public void actAllDecorations(System.Action<GameMainDungeonDecoration> act)
	{
		if (null == _decorations) return;
		_decorations.forEachValues<GameMainDungeonDecoration>(act);
	}

	// ダンジョンを構成する、各ポイントの中から検索する。
	public GameMainDungeonPoint findPoint(System.Func<GameMainDungeonPoint, bool> match)
	{
		// Null when points are not created or none matches.
		if (null == _points) return null;
		return _points.findInValues<GameMainDungeonPoint>(match);
	}

	// ダンジョンを構成する、各リンクの中から検索する。
	public GameMainDungeonLink findLink(System.Func<GameMainDungeonLink, bool> match)
	{
		if (null == _links) return null;
		return _links.findInValues<GameMainDungeonLink>(match);
	}

	// ダンジョンを構成する、各装飾品の中から検索する。
	public GameMainDungeonDecoration findDecoorations(System.Func<GameMainDungeonDecoration, bool> match)
	{
		if (null == _decorations) return null;
		return _decorations.findInValues<GameMainDungeonDecoration>(match);
	}

	// ポイントID経由でダンジョンポイントを参照する。
	public GameMainDungeonPoint getPoint(uint pointId)
	{
		// Asserts on a missing table or an unknown id before the cast; the search methods pass ids
		// taken from the floor's connections.
		Sys.assert(null != _points, "dungeon points ware not created yet in GameMainDungeon.getPoint.");
		Sys.assert(_points.ContainsKey(pointId), "unknown pointId in GameMainDungeon.getPoint. " + pointId);
		return (GameMainDungeonPoint)_points[pointId];
	}

	// リンクID経由でダンジョンリンクを参照する。
	public GameMainDungeonLink getLink(uint linkId)
	{
		Sys.assert(null != _links, "dungeon links ware not created yet in GameMainDungeon.getLink.");
		Sys.assert(_links.ContainsKey(linkId), "unknown linkId in GameMainDungeon.getLink. " + linkId);
		return (GameMainDungeonLink)_links[linkId];
	}

	// 装飾品ID経由でダンジョン装飾品を参照する。
	public GameMainDungeonDecoration getDecoration(uint decorationId)
	{
		Sys.assert(null != _decorations, "dungeon decorations ware not created yet in GameMainDungeon.getDecoration.");
		Sys.assert(_decorations.ContainsKey(decorationId), "unknown decorationId in GameMainDungeon.getDecoration. " + decorationId);
		return (GameMainDungeonDecoration)_decorations[decorationId];
	}

	// ダンジョンポイントボタンの有効無効を設定する。
	public void setDungeonPointIconButtonsEnabled(bool isEnabled)
	{
		actAllPoints((GameMainDungeonPoint point) => {
			point.setDungeonPointIconButtonEnabled(isEnabled);
		});
		actAllLinks((GameMainDungeonLink link) => {
			link.setDungeonLinkIconButtonEnabled(isEnabled);
		});
	}

	// 表示してよいダンジョンアイコンをすべて表示する。
	public void dispAllDungeonIcons()
	{
		actAllPoints((GameMainDungeonPoint point) => {
			point.dispIcon();
		});
		actAllLinks((GameMainDungeonLink link) => {
			link.dispIcon();
		});

		// 表示状態にしておく。
		if (null != _scene.gjReceiver) _scene.gjReceiver.setIconDisp(true);
	}

	// すべてのダンジョンアイコンを非表示にする。
	public void undispAllDungeonIcons()
	{
		actAllPoints((GameMainDungeonPoint point) => {
			point.undispIcon();
		});
		actAllLinks((GameMainDungeonLink link) => {
			link.undispIcon();
		});

		// 非表示状態にしておく。
		if (null != _scene.gjReceiver) _scene.gjReceiver.setIconDisp(false);
	}

	// ポイントを指定して、ダンジョン探索ルートを取得する。
	public List<GameMainDungeonPoint> searchShortestRoute(uint startPointId, uint targetPointId, uint stepLimit, CheckAddRoute checkAdd = null, CheckIgnoreRoute checkIgnore = null, params DungeonPointAttr.TYPE[] ignoreAttrs)
	{
		// Tries depth 1, 2 and so on up to stepLimit, so the first match is a route with the
		// fewest steps. The returned list starts at a neighbor of the start point and leaves the
		// start out. Example with the default checkAdd: on A-B-C with start A and target C, depth
		// 1 yields [B] and depth 2 yields [B, C], which is returned. The list is empty when start
		// equals target or the target is not reached within stepLimit.
		List<GameMainDungeonPoint> validRoute = new List<GameMainDungeonPoint>();
		if (startPointId == targetPointId) return validRoute;

		GameMainDungeonPoint startPoint = getPoint(startPointId);

		// まずは短いルートから調べる。
		for (uint step=1u; step<=stepLimit; ++step) {
			// 現在のルートs軸を割り出す。
			List<GameMainDungeonPoint[]> routes = searchRoute(startPoint, step, checkAdd, checkIgnore, ignoreAttrs);

			// 目的のポイントに到達できるか調べる。
			foreach (GameMainDungeonPoint[] route in routes) {
				// Only the last point of each route is compared, so among routes of equal length
				// the first one found in connection order wins.
				if (route[route.Length-1].data.data.pointId == targetPointId) {
					validRoute.AddRange(route);
					return validRoute;
				}
			}
		}

		return validRoute;
	}

	// ポイントを指定して、ダンジョン移動に必要なステップ数を取得する。
	public uint searchSteps(uint startPointId, uint targetPointId, uint stepLimit, CheckAddRoute checkAdd = null, CheckIgnoreRoute checkIgnore = null, params DungeonPointAttr.TYPE[] ignoreAttrs)
	{
		// The count is the route length without the start point, so the A-B-C example gives 2; an
		// unreachable target and a start equal to the target both give 0.
		List<GameMainDungeonPoint> validRoute = searchShortestRoute(startPointId, targetPointId, stepLimit, checkAdd, checkIgnore, ignoreAttrs);
		return (uint)validRoute.Count;
	}

	// ポイントを指定して、ダンジョン探索ルートを取得する。
	public List<GameMainDungeonPoint[]> searchRoute(GameMainDungeonPoint point, uint step, CheckAddRoute checkAdd = null, CheckIgnoreRoute checkIgnore = null, params DungeonPointAttr.TYPE[] ignoreAttrs)
	{
		// Depth-first listing of paths from point. pointStack holds the current path, and each
		// recorded route is a copy of it in travel order that starts at a neighbor of point.
		List<GameMainDungeonPoint[]> routes = new List<GameMainDungeonPoint[]>();
		Stack<GameMainDungeonPoint> pointStack = new Stack<GameMainDungeonPoint>();

		// 探査ルートの記録を追加するかどうかのチェック処理。
		// stepと同じ深さの場合、探査を終了させる。
		CheckAddRoute fnCheckAdd = checkAdd ?? ((GameMainDungeonPoint p, uint s) => { return (s == step); });

		// 探査を無視するかどうかのチェック処理。
		// 特定の属性に含まれている場合と、引数で指定されたチェック結果で成否を決める。
		CheckIgnoreRoute fnCheckIgnore = (GameMainDungeonPoint p, uint s) =>
		{
			// Points carrying any of the listed attribute bits are skipped before the caller's
			// checkIgnore is asked.
			foreach (DungeonPointAttr.TYPE ignoreAttr in ignoreAttrs) {
				if (p.data.attrBits.isUp(ignoreAttr)) return true;
			}
			if (null != checkIgnore) {
				return checkIgnore(p, s);
			}
			return false;
		};

		// 起点とつながれているポイントを探査する。
		List<uint> distinctPointIds = getDistinctPointIds(point.data.data);
		// Each distinct neighbor starts a search with point as its previous point, so the first
		// step never turns straight back to the start.
		foreach (uint pointId in distinctPointIds) {
			GameMainDungeonPoint connectedPoint = getPoint(pointId);
			searchRouteRecursive(connectedPoint, point, step, fnCheckAdd, fnCheckIgnore, pointStack, routes);
		}
		return routes;
	}

	/// <summary>
	/// Finds the points reachable from curPointId within area steps and splits all floor points
	/// into enabled and disabled id lists. It then derives the links touching disabled points.
	/// Example: points 1 to 4, curPointId 1, a search reaching 2 and 3, and ignore list [1] give
	/// enabled [2, 3], disabled [4, 1], and the links of points 4 and 1.
	/// </summary>
	public void searchArea(uint curPointId, uint area, List<uint> ignorePointIdList, out List<uint> enablePointIdList, out List<uint> disablePointIdList, out List<uint> disableLinkIdList, CheckIgnoreRoute checkIgnore = null)
	{
		GameMainDungeonPoint curPoint = getPoint(curPointId);

		CheckAddRoute fnCheckAdd = (GameMainDungeonPoint p, uint s) =>
		{
			// 発見済みのポイントを探すので、必ずtrue。
			return true;
		};

		// Every reached point is reported because fnCheckAdd is always true here; checkIgnore
		// still blocks points and the paths through them.
		List<GameMainDungeonPoint> newEnablePoints = searchArea(curPoint, area, fnCheckAdd, checkIgnore);

		List<uint> newEnablePointIdList = new List<uint>();
		List<uint> newDisablePointIdList = new List<uint>();

		actAllPoints((GameMainDungeonPoint point) => {
			newDisablePointIdList.Add(point.data.data.pointId);
		});
		// The start point is moved to the enabled list first. The Contains check below stops it or
		// any repeat from being added twice, since the breadth-first search can reach the start
		// again through a neighbor.
		newDisablePointIdList.Remove(curPointId);

		newEnablePointIdList.Add(curPointId);
		newEnablePoints.ForEach((point) => {
			if (newEnablePointIdList.Contains(point.data.data.pointId)) {
				return;
			}
			newDisablePointIdList.Remove(point.data.data.pointId);
			newEnablePointIdList.Add(point.data.data.pointId);
		});

		// 除外リストを適用する。
		if (ignorePointIdList != null) {
			foreach (uint ignorePointId in ignorePointIdList) {
				// Ids not in the enabled list are left where they are, so an ignored id is never
				// put in the disabled list twice.
				if (newEnablePointIdList.Contains(ignorePointId) == false) {
					continue;
				}
				newEnablePointIdList.Remove(ignorePointId);
				newDisablePointIdList.Add(ignorePointId);
			}
		}

		enablePointIdList = newEnablePointIdList;
		disablePointIdList = newDisablePointIdList;

		List<DungeonPoint> disablePoints = new List<DungeonPoint>();
		disablePointIdList.ForEach((disablePointId) => {
			// The link lookup works on the floor's DungeonPoint data, so every disabled id must
			// exist in _floor.
			disablePoints.Add(_floor.getPoint(disablePointId).data);
		});

		disableLinkIdList = new List<uint>();
		foreach (DungeonLink link in _floor.data.getLinksByPoints(disablePoints).Values) {
			disableLinkIdList.Add(link.linkId);
		}
	}

	/// <summary>
	/// Breadth-first search by step: searchPoints[n] holds the points reached at step n, and each
	/// round expands only the previous step's points.
	/// </summary>
	public List<GameMainDungeonPoint> searchArea(GameMainDungeonPoint point, uint step, CheckAddRoute checkAdd = null, CheckIgnoreRoute checkIgnore = null, params DungeonPointAttr.TYPE[] ignoreAttrs)
	{
		// 探査ルートの記録を追加するかどうかのチェック処理。
		// stepと同じ深さの場合、探査を終了させる。
		CheckAddRoute fnCheckAdd = checkAdd ?? ((GameMainDungeonPoint p, uint s) => { return (s == step); });

		// 探査を無視するかどうかのチェック処理。
		// 特定の属性に含まれている場合と、引数で指定されたチェック結果で成否を決める。
		CheckIgnoreRoute fnCheckIgnore = (GameMainDungeonPoint p, uint s) =>
		{
			foreach (DungeonPointAttr.TYPE ignoreAttr in ignoreAttrs) {
				if (p.data.attrBits.isUp(ignoreAttr)) return true;
			}
			if (null != checkIgnore) {
				return checkIgnore(p, s);
			}
			return false;
		};

		// 探査済みポイントIDを記録する配列。
		uint curStep = 0u;
		// areaPoints also serves as the visited set, but only for points checkAdd accepted. With
		// the default checkAdd (s == step) only points reached at exactly step are returned, and
		// points rejected earlier can be reached and expanded again.
		Dictionary<uint, GameMainDungeonPoint> areaPoints = new Dictionary<uint, GameMainDungeonPoint>();
		Dictionary<uint, List<GameMainDungeonPoint>> searchPoints = new Dictionary<uint, List<GameMainDungeonPoint>>();
		searchPoints.Add(curStep, new List<GameMainDungeonPoint>());
		searchPoints[curStep].Add(point);

		// 起点とつながれているポイントを探査する。
		while (curStep < step) {
			List<GameMainDungeonPoint> points = searchPoints[curStep];
			// curStep is raised before the neighbors are checked, so the first ring of neighbors
			// reaches the callbacks as step 1.
			searchPoints.Add(++curStep, new List<GameMainDungeonPoint>());

			foreach (GameMainDungeonPoint curPoint in points) {
				List<uint> distinctPointIds = getDistinctPointIds(curPoint.data.data);

				foreach (uint pointId in distinctPointIds) {
					GameMainDungeonPoint connectedPoint = getPoint(pointId);
					// A point is dropped if it is ignored at this step or already recorded; an
					// ignored point is not expanded either, so it blocks the paths behind it.
					if(fnCheckIgnore(connectedPoint, curStep) || areaPoints.ContainsKey(connectedPoint.data.data.pointId)) {
						continue;
					}
					searchPoints[curStep].Add(connectedPoint);
					if(fnCheckAdd(connectedPoint, curStep)) {
					    areaPoints.Add(connectedPoint.data.data.pointId, connectedPoint);
					}
				}
			}
		}

		// An area of 0 returns an empty list, since the loop never runs.
		return areaPoints.ToValueList();
	}

	// 可視オブジェクトにタッチイベントの当たり判定が発生しているか調べる。
	public uint hitTestPoint(InputReceiver.TouchArg touch)
	{
		// Returns the first listed point whose collider is touched through the scene camera, or 0
		// when none is.
		foreach (uint pointId in _hitTestPointIdList) {
			GameMainDungeonPoint point = getPoint(pointId);
			if (InputReceiver.isHit(touch.touch, point.col, scene.cameraCtrl.camera)) {
				return pointId;
			}
		}
		return 0;
	}

	/// <summary>
	/// Same as hitTestPoint, but a link counts as hit when any of its box colliders is touched.
	/// </summary>
	public uint hitTestLink(InputReceiver.TouchArg touch)
	{
		foreach (uint linkId in _hitTestLinkIdList) {
			GameMainDungeonLink link = getLink(linkId);
			foreach (BoxCollider col in link.cols) {
				if (InputReceiver.isHit(touch.touch, col, scene.cameraCtrl.camera)) {
					return linkId;
				}
			}
		}
		return 0;
	}

	// ポイントの探査状態を表現するスタイルをセットしてポイントの見た目を変更する。
	public void setPointStyle(uint[] pointIds, STYLE style)
	{
		// EFFECT is applied to the floor only and the other styles to whole objects; each point's
		// own level picks the EFFECT color.
		switch (style) {
			case STYLE.DEFAULT :
			case STYLE.HIGHLIGHT :
			case STYLE.DARKNESS :
				// ルートは切り替え可能な状態なので、
				// オブジェクト全体を光らせる。
				setPointMaterialAllChildren(pointIds, style);
				break;

			case STYLE.EFFECT :
				// 高さ数値やイベントアイコンの見栄えが極端に悪くなるので、
				// 床だけにマテリアルを適用する。
				setPointMaterialFloorOnly(pointIds, style);
				break;

			default :
				Sys.assert(false, "unknown style. " + style.ToString());
				break;
		}
	}

	// リンクの探査状態を表現するスタイルをセットしてリンクの見た目を変更する。
	public void setLinkStyle(uint[] linkIds, STYLE style)
	{
		// Links always use the opened caches with level 0, so EFFECT on a link takes the level-0
		// color.
		Sys.assert(System.Enum.IsDefined(typeof(STYLE), style), "unknown style. " + style.ToString());
		setLinkMaterial(linkIds, style);
	}

	public void setPointColHeight(uint[] pointIds, int height)
	{
		foreach (uint pointId in pointIds) {
			getPoint(pointId).setColHeight(height);
		}
	}

	/// <summary>
	/// An existing decoy on the same point only gets its limit overridden; otherwise a new id, loop
	/// effect and saved DecoyData are created. Either way the point icon and its timed open state
	/// are updated.
	/// </summary>
	public void createDecoy(uint pointId, uint time)
	{
		GameMainDungeonPoint point = getPoint(pointId);

		// デコイ保存情報を追加。
		CharacterDungeonFloor.DecoyData decoy = _floor.getDecoyData(pointId);
		if (decoy != null) {
			decoy.overrideTimeLimit(time);
		} else {
			createDecoyModel(++_decoyId, point.data);
			decoy = new CharacterDungeonFloor.DecoyData(_decoyId, pointId, time);
			_floor.decoys.Add(decoy);
		}

		point.updateIcon(decoy, true);
		point.limitOpen(time, false);
	}

	// プレイヤー由来の条件効果をクリアする。
	public void clearPlayerConditionEffect()
	{
		// 各ポイントの条件効果をクリアする。
		actAllPoints((GameMainDungeonPoint point) => {
			// Clears both player darkness and torch marks on every point, regardless of the cached
			// area lists.
			point.clearDarknessByPlayer();
			point.clearTorchByPlayer();
		});
	}

	/// <summary>
	/// For each point of a move path, precomputes the points its darkness and torch areas cover, so
	/// updatePlayerConditionEffectOnMove can switch effects step by step without searching again.
	/// The caches are emptied first, and a point repeated in movePointIds is searched only once.
	/// </summary>
	public void setEffectPointsWithConditionOnMove(GameMainPlayer unit, List<uint> movePointIds)
	{
		clearEffectPointsWithConditionOnMove();

		foreach (uint pointId in movePointIds) {
			// 暗闇条件の影響を受けるポイントを取得する。
			if(unit.chara.isCondition(AbstractUnit.CONDITION.DARKNESS) && !_darknessPointIds.ContainsKey(pointId)) {
				List<uint> ignorePointIdList = new List<uint>();
				ignorePointIdList.Add(pointId);
				List<uint> enablePointIdList;
				List<uint> disablePointIdList;
				List<uint> disableLinkIdList;
				// The unit's own point is in the ignore list, so it never appears in the cached
				// area; locked points are not entered and block the area behind them.
				scene.dungeonCtrl.searchArea(pointId, unit.chara.getConditionParam(AbstractUnit.CONDITION.DARKNESS).darknessRange, ignorePointIdList, out enablePointIdList, out disablePointIdList, out disableLinkIdList, (GameMainDungeonPoint p, uint s) =>
				{
					if (p.data.isLocked) {
						return true;
					}
					return false;
				});
				_darknessPointIds.Add(pointId, enablePointIdList);
			}

			// 灯り条件の影響を受けるポイントを取得する。
			if(unit.chara.isCondition(AbstractUnit.CONDITION.TORCH) && !_torchPointIds.ContainsKey(pointId)) {
				List<uint> ignorePointIdList = new List<uint>();
				ignorePointIdList.Add(pointId);
				List<uint> enablePointIdList;
				List<uint> disablePointIdList;
				List<uint> disableLinkIdList;
				scene.dungeonCtrl.searchArea(pointId, unit.chara.getConditionParam(AbstractUnit.CONDITION.TORCH).torchRange, ignorePointIdList, out enablePointIdList, out disablePointIdList, out disableLinkIdList, (GameMainDungeonPoint p, uint s) =>
				{
					if (p.data.isLocked) {
						return true;
					}
					return false;
				});
				_torchPointIds.Add(pointId, enablePointIdList);
			}
		}
	}

	public void clearEffectPointsWithConditionOnMove()
	{
		_darknessPointIds.Clear();
		_torchPointIds.Clear();
	}

	// 移動時に条件効果を解除して新規適用する。
	public void updatePlayerConditionEffectOnMove(GameMainPlayer unit, uint fromPointId, uint toPointId)
	{
		// 移動前に影響があったポイントの条件効果を解除する。
		if(_darknessPointIds.ContainsKey(fromPointId)) {
			// Effects around the previous point are cleared before the new ones are set, so points
			// inside both areas end up set.
			List<uint> pointIds = _darknessPointIds[fromPointId];
			foreach (uint pointId in pointIds) {
				getPoint(pointId).clearDarknessByPlayer();
			}
		}
		if (_torchPointIds.ContainsKey(fromPointId)) {
			List<uint> pointIds = _torchPointIds[fromPointId];
			foreach (uint pointId in pointIds) {
				getPoint(pointId).clearTorchByPlayer();
			}
		}

		// 移動後の影響があるポイントを条件効果を新規設定する。
		if (unit.chara.isCondition(AbstractUnit.CONDITION.DARKNESS) && _darknessPointIds.ContainsKey(toPointId)) {
			// Uses only the cached lists; a target point that setEffectPointsWithConditionOnMove
			// did not precompute gets no effect.
			List<uint> pointIds = _darknessPointIds[toPointId];
			foreach (uint pointId in pointIds) {
				getPoint(pointId).setDarknessByPlayer();
			}
		}
		if (unit.chara.isCondition(AbstractUnit.CONDITION.TORCH) && _torchPointIds.ContainsKey(toPointId)) {
			List<uint> pointIds = _torchPointIds[toPointId];
			foreach (uint pointId in pointIds) {
				getPoint(pointId).setTorchByPlayer();
			}
		}
	}

	// プレイヤー由来の条件効果を更新する。移動時以外。
	public void updatePlayerConditionEffect(GameMainPlayer unit, uint unitPointId)
	{
		// 暗闇条件が残っていたら大きさ分だけ明るくする。
		if (unit.chara.isCondition(AbstractUnit.CONDITION.DARKNESS)) {
			// Searches again from the unit's current point instead of using the move caches; marks
			// are only set here, not cleared first.
			List<uint> ignorePointIdList = new List<uint>();
			ignorePointIdList.Add(unitPointId);
			List<uint> enablePointIdList;
			List<uint> disablePointIdList;
			List<uint> disableLinkIdList;
			scene.dungeonCtrl.searchArea(unitPointId, unit.chara.getConditionParam(AbstractUnit.CONDITION.DARKNESS).darknessRange, ignorePointIdList, out enablePointIdList, out disablePointIdList, out disableLinkIdList, (GameMainDungeonPoint p, uint s) =>
			{
				if (p.data.isLocked) {
					return true;
				}
				return false;
			});
			foreach (uint enablePointId in enablePointIdList) {
				getPoint(enablePointId).setDarknessByPlayer();
			}
		}

		// 灯り条件が残っていたら大きさ分だけ明るくする。
		if (unit.chara.isCondition(AbstractUnit.CONDITION.TORCH)) {
			List<uint> ignorePointIdList = new List<uint>();
			ignorePointIdList.Add(unitPointId);
			List<uint> enablePointIdList;
			List<uint> disablePointIdList;
			List<uint> disableLinkIdList;
			scene.dungeonCtrl.searchArea(unitPointId, unit.chara.getConditionParam(AbstractUnit.CONDITION.TORCH).torchRange, ignorePointIdList, out enablePointIdList, out disablePointIdList, out disableLinkIdList, (GameMainDungeonPoint p, uint s) =>
			{
				if (p.data.isLocked) {
					return true;
				}
				return false;
			});
			foreach (uint enablePointId in enablePointIdList) {
				getPoint(enablePointId).setTorchByPlayer();
			}
		}
	}

	// 現地人起因のプレイヤーエフェクトをダンジョンから全削除する。
	public void clearRealPlayerConditionEffect(GameMainRealPlayerUnit unit)
	{
		// Removes only the torch marks tagged with this character's code.
		actAllPoints((GameMainDungeonPoint point) => {
			point.removeTorchByReal(unit.chara.characterCode);
		});
	}

	public void updateRealPlayerConditionEffect(GameMainRealPlayerUnit unit)
	{
		// This character's old torch marks are cleared before new ones are set around its current
		// point, so a move leaves no stale marks.
		clearRealPlayerConditionEffect(unit);
		if (unit.chara.isCondition(AbstractUnit.CONDITION.TORCH)) {
			List<uint> ignorePointIdList = new List<uint>();
			ignorePointIdList.Add(unit.chara.dungeon.pointId);
			List<uint> enablePointIdList;
			List<uint> disablePointIdList;
			List<uint> disableLinkIdList;
			scene.dungeonCtrl.searchArea(unit.chara.dungeon.pointId, unit.chara.getConditionParam(AbstractUnit.CONDITION.TORCH).torchRange, ignorePointIdList, out enablePointIdList, out disablePointIdList, out disableLinkIdList, (GameMainDungeonPoint p, uint s) =>
			{
				if (p.data.isLocked) {
					return true;
				}
				return false;
			});
			foreach (uint enablePointId in enablePointIdList) {
				GameMainDungeonPoint point = getPoint(enablePointId);
				point.setTorchByReal(unit.chara.characterCode);
			}
		}
	}

	public void updateRealPlayerProduction()
	{
		actAllPoints((GameMainDungeonPoint point) => {
			point.updateRealPlayerProd();
		});
	}

	public void clearAdditivePrefabs()
	{
		// 2D clones play their end tweens instead of being destroyed here; destroying 3D objects
		// also removes their children, such as the escape clones under their root.
		_additive2DObjAnims.ForEach((anim) => { anim.playEndTweenerList(); });
		_additive2DObjAnims.Clear();

		_additive3DObjs.ForEach((obj) => { Object.Destroy(obj); });
		_additive3DObjs.Clear();

		ResourceManager rsrcMgr = ResourceManager.getInstance();
		if(null != rsrcMgr) {
			// Handles are unloaded only when the resource manager exists, but the list is cleared
			// either way.
			foreach (IHandle hdl in _additiveHdls) {
				rsrcMgr.unload(hdl);
			}
		}
		_additiveHdls.Clear();
	}

	public void loadEscapeAdditive2DPrefabs()
	{
		loadAsyncEscapeAdditive2DPrefabs();
	}

	public void loadEscapeAdditive3DPrefabs()
	{
		loadAsyncEscapeAdditive3DPrefabs();
	}

	/// <summary>
	/// Affects only goal points: their shown event and link icon are removed and replaced by the
	/// escape-only exit event.
	/// </summary>
	public void createEscapeOnlyExits()
	{
		actAllPoints((GameMainDungeonPoint point) => {
			if (!point.isGoal) return;
			// 表示中の脱出地のイベントとリンクを消して、脱出地以外に出られないようにする。
			point.clearEvent(true, 1.0f);
			point.removeLinkIcon();
			// 脱出地専用のイベントを設定する。
			point.setNewEvent(AbstractMasterDungeonEvent.EVENT_ID.ESCAPE_MODE_ONLY_EXIT, 0u, new List<uint>());
		});
	}

	public void releaseRequiredGoal()
	{
		actAllPoints((GameMainDungeonPoint point) => {
			if (!point.isGoal) return;
			point.releaseRequiredGoal();
		});
	}

	public bool isExistPoint(uint pointId)
	{
		if (null == _points) return false;
		return (_points.ContainsKey(pointId));
	}

	public void onScenePush()
	{
		// Hides the extra 2D prefab objects while another scene is pushed; onScenePop shows them
		// again.
		foreach (TweenersPlayer anim in _additive2DObjAnims) anim.gameObject.SetActive(false);
	}

	public void onScenePop()
	{
		foreach (TweenersPlayer anim in _additive2DObjAnims) anim.gameObject.SetActive(true);
	}

	// ダンジョン進行で発生するフィールド上のデコイをタスク化する。
	private bool addProgressTurnDecoyTasks(ITaskHolder tasks)
	{
		// Expired decoys are gathered first because the task removes them from _floor.decoys,
		// which cannot change while it is being enumerated. A decoy expires when its accumulated
		// time reaches its time limit.
		List<CharacterDungeonFloor.DecoyData> delList = new List<CharacterDungeonFloor.DecoyData>();
		foreach (CharacterDungeonFloor.DecoyData decoy in _floor.decoys) {
			if (decoy.time < decoy.timeLimit) continue;
			delList.Add(decoy);
		}

		// Adds no task and returns false when nothing has expired.
		if (delList.Count <= 0) return false;

		EffectManager effMgr = EffectManager.getInstance();
		
		tasks.add(new Task(
			() => {
				delList.ForEach((decoy) => {
					GameMainDungeonPoint point = getPoint(decoy.pointId);

					// The end effect is emitted at the decoy effect's current position. The handle
					// leaves _decoys only in the end effect's callback, so the stop call below
					// still finds it.
					var effect = effMgr.getEffect(_decoys[decoy.id]);
					effMgr.emitByName(PathDef.PACK_TYPE.EFFECT_COMMON, "ef_f_decoy/ef_f_decoy_end", scene.dungeonObjRoot.transform, null, () => {
						_decoys.Remove(decoy.id);
					},
					new AbstractEffect.Param(effect.gameObject.transform.position, Vector3.zero, Vector3.one), 0.0f);
					effMgr.stop(_decoys[decoy.id]);

					point.updateIcon(decoy, false);
					// Removing the saved DecoyData stops later timer updates for it and keeps init
					// from rebuilding it.
					_floor.decoys.Remove(decoy);
				});
			}
		));
		return true;
	}

	/// <summary>
	/// Called on entering MAIN. Outside escape mode it loads the master dungeon's 2D and 3D prefab
	/// lists, skipping empty names and lists whose directory is empty; in escape mode it loads the
	/// fixed escape lists instead.
	/// </summary>
	private void createAdditivePrefab()
	{
		PlayerCharacter player = scene.unitCtrl.playerCtrl.chara;
		MasterDungeon dungeonM = _dungeon.m;

		if (false == player.playerDungeon.isEscape) {

			if (dungeonM.additive2DPrefabs != null) {
				foreach (string prefab in dungeonM.additive2DPrefabs) {
					if (string.IsNullOrEmpty(prefab)) continue;

					if (string.IsNullOrEmpty(dungeonM.additive2DDir)) continue;

					loadAsyncAdditive2DPrefab(dungeonM.additive2DDir + "/", prefab);
				}
			}

			if (dungeonM.additive3DPrefabs != null) {
				foreach (string prefab in dungeonM.additive3DPrefabs) {
					if (string.IsNullOrEmpty(prefab)) continue;

					if (string.IsNullOrEmpty(dungeonM.additive3DDir)) continue;

					loadAsyncAdditive3DPrefab(dungeonM.additive3DDir + "/", prefab);
				}
			}

		} else {
			// MasterData上で脱出のエフェクトが定義されていないが、座標が少し変わるだけなので差し替える。
			loadAsyncEscapeAdditive2DPrefabs();
			loadAsyncEscapeAdditive3DPrefabs();
		}
	}

	private void loadAsyncAdditive2DPrefab(string resDir, string resPath)
	{
		ResourceManager rsrcMgr = ResourceManager.getInstance();
		// The handle is stored at once so isLoadedAdditives waits for this load; the callback
		// skips instantiation once scene is null.
		IHandle hdl = rsrcMgr.loadAsync<GameObject>(
			PathDef.PACK_TYPE.DUNGEON_ADDITIVE_EFFECT_2D, resDir, resPath,
			(prefab) => {
				if (scene == null) return;
				GameObject clone = Object.Instantiate(prefab) as GameObject;
				Sys.assert(clone != null, "Object.Instantiate failed. " + resPath);
				clone.transform.SetParent(scene.gameObject.transform, false);

				// Tweens of these clones are not started here, unlike those of the escape 2D
				// clones.
				_additive2DObjAnims.AddRange(clone.GetComponentsInChildren<TweenersPlayer>());
			}, ResourceManager.IMPORTANCE.LOW, NetworkRequest.PRIORITY.LOW0);

		_additiveHdls.Add(hdl);
	}

	private void loadAsyncAdditive3DPrefab(string resDir, string resPath)
	{
		ResourceManager rsrcMgr = ResourceManager.getInstance();
		IHandle hdl = rsrcMgr.loadAsync<GameObject>(
			PathDef.PACK_TYPE.DUNGEON_ADDITIVE_EFFECT_3D, resDir, resPath,
			(prefab) => {
				if (scene == null) return;
				GameObject clone = Object.Instantiate(prefab) as GameObject;
				Sys.assert(clone != null, "Object.Instantiate failed. " + resPath);
				// 3D clones follow the camera because they are parented to its transform.
				clone.transform.SetParent(scene.cameraCtrl.camera.gameObject.transform, false);

				_additive3DObjs.Add(clone);
			}, ResourceManager.IMPORTANCE.LOW, NetworkRequest.PRIORITY.LOW0);

		_additiveHdls.Add(hdl);
	}

	private void loadAsyncEscapeAdditive2DPrefabs()
	{
		ResourceManager rsrcMgr = ResourceManager.getInstance();
		foreach (string resPath in ESCAPE_ADDITIVE_2D_PREFABS) {
			IHandle hdl = rsrcMgr.loadAsync<GameObject>(
				PathDef.PACK_TYPE.DUNGEON_ADDITIVE_EFFECT_2D, resPath,
				(prefab) => {
					// Escape 2D clones start their tweens as soon as they are created.
					GameObject clone = Object.Instantiate(prefab) as GameObject;
					Sys.assert(clone != null, "Object.Instantiate failed. " + resPath);
					clone.transform.SetParent(scene.gameObject.transform, false);
					
					TweenersPlayer[] anims = clone.GetComponentsInChildren<TweenersPlayer>();
					foreach (TweenersPlayer anim in anims) anim.playStartTweenerList();
					_additive2DObjAnims.AddRange(anims);

				}, ResourceManager.IMPORTANCE.LOW, NetworkRequest.PRIORITY.LOW0);

			_additiveHdls.Add(hdl);
		}
	}

	private void loadAsyncEscapeAdditive3DPrefabs()
	{
		ResourceManager rsrcMgr = ResourceManager.getInstance();

		// 発光エフェクトのカメラ子オブジェクト化しないためのルートオブジェクトを生成する。
		GameObject rootObj = new GameObject("EscapeAdditive3D_Root");
		// The root is tracked for destruction; the escape clones themselves are not, and they go
		// away with it.
		_additive3DObjs.Add(rootObj);
		Sys.assert(rootObj != null, "create root object failed");
		Transform rootTrans = rootObj.transform;
		// Parented to the camera with its local transform kept, so the clones' local offset is
		// measured from the camera.
		rootTrans.SetParent(scene.cameraCtrl.camera.gameObject.transform, false);

		foreach (string resPath in ESCAPE_ADDITIVE_3D_PREFABS) {
			IHandle hdl = rsrcMgr.loadAsync<GameObject>(
				PathDef.PACK_TYPE.EFFECT_COMMON, resPath,
				(prefab) => {
					GameObject clone = Object.Instantiate(prefab) as GameObject;
					Sys.assert(clone != null, "Object.Instantiate failed. " + resPath);
					clone.transform.SetParent(rootTrans, false);
					clone.transform.localPosition = ESCAPE_ADDITIVE_3D_PREFAB_POS_OFFSET;
				}, ResourceManager.IMPORTANCE.LOW, NetworkRequest.PRIORITY.LOW0);
			_additiveHdls.Add(hdl);
		}
	}

	/// <summary>
	/// True for an empty list, so floors with no extra prefabs do not hold up loading.
	/// </summary>
	private bool isLoadedAdditives()
	{
		ResourceManager rsrcMgr = ResourceManager.getInstance();
		foreach (IHandle hdl in _additiveHdls) {
			if (!rsrcMgr.isLoaded(hdl)) return false;
		}
		return true;
	}

	/// <summary>
	/// Returns without touching _points when there is no current floor.
	/// </summary>
	private void createPoints()
	{
		// リストアップし、個別にポイントオブジェクトを作成する。
		PlayerCharacter player = scene.unitCtrl.playerCtrl.chara;
		CharacterDungeonFloor curFloor = player.getPlayingDungeonFloor();
		if (null == curFloor) return;

		// Any earlier points are destroyed and the level range reset before rebuilding.
		destroyPoints();

		_points = new Hashtable();
		CharacterDungeonPoint[] allPoints = curFloor.getAllPoints();
		foreach (CharacterDungeonPoint point in allPoints) {
			DungeonPoint curPoint = point.data;
			_points.Add(curPoint.pointId, new GameMainDungeonPoint(scene, point));

			uint level = curPoint.level;
			// Example: levels 2, 1, 2 narrow the range to lowest 1 and highest 2.
			if (_lowestLevel > level) _lowestLevel = level;
			if (_highestLevel < level) _highestLevel = level;
		}

		// 入り口は開けておく。
		uint entrancePointId = player.dungeon.pointId;
		// The player's current point gets FORCE_OPEN; getPoint asserts if that id is not on the
		// floor.
		getPoint(entrancePointId).data.attrBits.up(DungeonPointAttr.TYPE.FORCE_OPEN);
	}

	private void destroyPoints()
	{
		// Reset even when there are no points, so the range starts fresh for the next
		// createPoints.
		_lowestLevel = 3u;
		_highestLevel = 0u;

		if (null == _points) return;

		actAllPoints((GameMainDungeonPoint point) => { point.destroy(); });
		_points.Clear();
		_points = null;
	}

	private void createLinks()
	{
		// リストアップし、個別にリンクオブジェクトを作成する。
		PlayerCharacter player = scene.unitCtrl.playerCtrl.chara;
		CharacterDungeonFloor curFloor = player.getPlayingDungeonFloor();
		if (null == curFloor) return;

		// Old link objects are destroyed before the table is replaced.
		destroyLinks();

		_links = new Hashtable();
		Dictionary<uint, DungeonLink> allLinks = curFloor.data.getAllLinks();
		foreach (var pair in allLinks) {
			DungeonLink link = pair.Value;
			_links.Add(link.linkId, new GameMainDungeonLink(scene, link));
		}
	}

	private void destroyLinks()
	{
		if (null == _links) return;

		actAllLinks((GameMainDungeonLink link) => { link.destroy(); });
		_links.Clear();
		_links = null;
	}

	private void createDecorations()
	{
		// リストアップし、個別に装飾オブジェクトを作成する。
		PlayerCharacter player = scene.unitCtrl.playerCtrl.chara;
		CharacterDungeonFloor curFloor = player.getPlayingDungeonFloor();
		if (null == curFloor) return;

		destroyDecorations();

		_decorations = new Hashtable();
		Dictionary<uint, DungeonDecoration> allDecorations = curFloor.data.getAllDecorations();
		// The new empty table stays in place when the floor has no decoration dictionary.
		if (null == allDecorations) return;

		foreach (var pair in allDecorations) {
			DungeonDecoration decoration = pair.Value;
			_decorations.Add(decoration.decorationId, new GameMainDungeonDecoration(scene, decoration));
		}
	}

	private void destroyDecorations()
	{
		if (null == _decorations) return;

		actAllDecorations((GameMainDungeonDecoration decoration) => { decoration.destroy(); });
		_decorations.Clear();
		_decorations = null;
	}

	private void createDecoyModel(uint decoyId, CharacterDungeonPoint point)
	{
		// 該当ポイントに対してデコイエフェクトを生成する。
		EffectManager effMgr = EffectManager.getInstance();
		// The loop effect is parented to the dungeon object root and placed above the point by
		// DECOY_POS_OFFSET.
		IHandle effHdl = effMgr.emitByName(PathDef.PACK_TYPE.EFFECT_COMMON, "ef_f_decoy/ef_f_decoy_S_loop", scene.dungeonObjRoot.transform, new AbstractEffect.Param(point.data.pos + DECOY_POS_OFFSET, Vector3.zero, DECOY_SCALE_OFFSET));
		// Dictionary.Add throws on a duplicate key, so each decoy id must be unique; init and
		// createDecoy keep _decoyId at the largest id for that.
		_decoys.Add(decoyId, effHdl);
	}

	/// <summary>
	/// Builds per-style material tables. DEFAULT holds the renderers' own materials, HIGHLIGHT and
	/// DARKNESS hold either tinted copies or the originals, and EFFECT holds four level-keyed
	/// copies of the effect material for each source material.
	/// </summary>
	private void cacheMaterial()
	{
		// マテリアルをキャッシュ。
		ResourceManager rsrcMgr = ResourceManager.getInstance();
		// Needs the handle already loaded, which execLoadMain checks before leaving MAIN.
		_styleEffectMaterial = rsrcMgr.getResource<Material>(_styleEffMatHdl);

		int styleLength = EnumExtension.Length<STYLE>();
		_openedMaterials = new Hashtable[styleLength];
		_closedMaterials = new Hashtable[styleLength];
		// One empty table per style, indexed by the style's integer value.
		for (int index=0; index<styleLength; ++index) {
			_openedMaterials[index] = new Hashtable();
			_closedMaterials[index] = new Hashtable();
		}

		// スタイル用マテリアルを作る。

		// ダンジョン内のすべてのメッシュレンダラを検索してマテリアルを変更する。
		actAllPoints((GameMainDungeonPoint point) => {
			// Point objects feed both caches; links and decorations feed only the opened one,
			// which is why setLinkMaterial uses _openedMaterials.
			cacheOpenedMaterial(point.openedObj.GetComponentsInChildren<MeshRenderer>());
			cacheClosedMaterial(point.closedObj.GetComponentsInChildren<MeshRenderer>());
		});
		actAllLinks((GameMainDungeonLink link) => {
			foreach (GameObject obj in link.objs) {
				cacheOpenedMaterial(obj.GetComponentsInChildren<MeshRenderer>());
			}
		});
		actAllDecorations((GameMainDungeonDecoration decoration) => {
			cacheOpenedMaterial(decoration.obj.GetComponentsInChildren<MeshRenderer>());
		});
	}

	private void cacheOpenedMaterial(MeshRenderer[] renderers)
	{
		if (_openedMaterials.Length <= 0) return;

		foreach (MeshRenderer renderer in renderers) {
			// Entries are keyed by material name; a later material with an already cached name is
			// skipped and shares the existing entries.
			Material material = renderer.sharedMaterial;
			if (material == null) continue;

			// 重複キーができないように登録済みの場合はスルー。
			if (_openedMaterials[(int)STYLE.DEFAULT].ContainsKey(material.name)) continue;

			// デフォルトマテリアルを登録する。
			_openedMaterials[(int)STYLE.DEFAULT].Add(material.name, material);

			// ハイライトマテリアルを登録する。
			Material highlight = material;
			// HIGHLIGHT on opened objects reuses the original material, so highlighting an opened
			// object shows its default look.
			_openedMaterials[(int)STYLE.HIGHLIGHT].Add(material.name, highlight);

			// 暗黒マテリアルを登録する。
			Material darkness = new Material(material.shader);
			darkness.CopyPropertiesFromMaterial(material);
			// Copies keep the source name so that, once assigned to a renderer, later setMaterial
			// calls still find entries by that name.
			darkness.name = material.name;
			darkness.color = OPENED_DARKNESS_MATERIAL_COLOR;
			_openedMaterials[(int)STYLE.DARKNESS].Add(material.name, darkness);

			// Levels 0 to 3 give four EFFECT entries per material, each tinted with EFFECT_COLORS
			// at that level.
			for (uint level = 0u ; level <= 3 ; ++level) {
				// 選択可能なダンジョンの強さ階層分、系統エフェクトマテリアルを作る。
				Material effect = new Material(_styleEffectMaterial.shader);
				effect.CopyPropertiesFromMaterial(_styleEffectMaterial);
				effect.name = material.name;
				effect.color = EFFECT_COLORS[level];
				// Example: a material named Rock yields the keys Rock_level_0 to Rock_level_3.
				_openedMaterials[(int)STYLE.EFFECT].Add(material.name + RELATION_LEVEL_ATTACH_STR + level, effect);
			}
		}
	}

	/// <summary>
	/// Same as cacheOpenedMaterial, but for closed point objects and with the tint on the HIGHLIGHT
	/// entry instead of DARKNESS.
	/// </summary>
	private void cacheClosedMaterial(MeshRenderer[] renderers)
	{
		if (_closedMaterials.Length <= 0) return;

		foreach (MeshRenderer renderer in renderers) {
			if (renderer == null) continue;

			Material material = renderer.sharedMaterial;
			if (material == null) continue;

			// 重複キーができないように登録済みの場合はスルー。
			if (_closedMaterials[(int)STYLE.DEFAULT].ContainsKey(material.name)) continue;

			// デフォルトマテリアルを登録する。
			_closedMaterials[(int)STYLE.DEFAULT].Add(material.name, material);

			// ハイライトマテリアルを登録する。
			Material darkness = new Material(material.shader);
			darkness.CopyPropertiesFromMaterial(material);
			darkness.name = material.name;
			darkness.color = CLOSED_HIGHLIGHT_MATERIAL_COLOR;
			// This tinted copy is the HIGHLIGHT entry for closed objects.
			_closedMaterials[(int)STYLE.HIGHLIGHT].Add(material.name, darkness);

			// 暗黒マテリアルを登録する。
			Material highlight = material;
			// DARKNESS on closed objects reuses the original material.
			_closedMaterials[(int)STYLE.DARKNESS].Add(material.name, highlight);

			for (uint level = 0u ; level <= 3 ; ++level) {
				// 選択可能なダンジョンの強さ階層分、系統エフェクトマテリアルを作る。
				Material effect = new Material(_styleEffectMaterial.shader);
				effect.CopyPropertiesFromMaterial(_styleEffectMaterial);
				effect.name = material.name;
				effect.color = EFFECT_COLORS[level];
				_closedMaterials[(int)STYLE.EFFECT].Add(material.name + RELATION_LEVEL_ATTACH_STR + level, effect);
			}
		}
	}

	private void setPointMaterialAllChildren(uint[] pointIds, STYLE style)
	{
		foreach (uint pointId in pointIds) {
			GameMainDungeonPoint point = getPoint(pointId);
			// Only active objects are restyled; an inactive one keeps its current materials.
			if (point.openedObj.activeSelf) {
				setMaterial(point.openedObjRenders, _openedMaterials, style, point.data.data.level);
			}
			if (point.closedObj.activeSelf) {
				setMaterial(point.closedObjRenders, _closedMaterials, style, point.data.data.level);
			}
		}
	}

	private void setPointMaterialFloorOnly(uint[] pointIds, STYLE style)
	{
		foreach (uint pointId in pointIds) {
			GameMainDungeonPoint point = getPoint(pointId);
			if (point.openedObj.activeSelf) {
				// All opened renderers are used when the opened object's root has its own
				// renderer; otherwise only the floor object's renderers are.
				if (point.openedObj.renderer != null) {
					// 環境依存を考慮しQUADのルートオブジェクト階層にMesh情報が入る場合がある。
					setMaterial(point.openedObjRenders, _openedMaterials, style, point.data.data.level);
				} else {
					GameObject floorObj = point.floorObj;
					Sys.assert(floorObj != null, "floor not found.");
					setMaterial(floorObj.GetComponents<MeshRenderer>(), _openedMaterials, style, point.data.data.level);
				}
			}
			if (point.closedObj.activeSelf) {
				setMaterial(point.closedObjRenders, _closedMaterials, style, point.data.data.level);
			}
		}
	}

	private void setLinkMaterial(uint[] linkIds, STYLE style)
	{
		foreach (uint linkId in linkIds) {
			GameMainDungeonLink link = getLink(linkId);
			foreach (GameObject obj in link.objs) {
				setMaterial(obj.GetComponentsInChildren<MeshRenderer>(), _openedMaterials, style);
			}
		}
	}

	/// <summary>
	/// Swaps each renderer's shared material for the cached one matching its current name, plus the
	/// level suffix for EFFECT; renderers without a matching entry keep their material.
	/// </summary>
	private void setMaterial(MeshRenderer[] renderers, Hashtable[] materials, STYLE style, uint level = 0)
	{
		bool isRelationLevel = RELATION_LEVEL_STYLE.Contains(style);

		Hashtable material = materials[(int)style];
		foreach (MeshRenderer renderer in renderers) {
			if (renderer.sharedMaterial == null) continue;

			// 該当するマテリアルが見つからない場合は、非対応のマテリアル。
			// 本来は、マテリアルが適用されている。
			_strBuild.Length = 0;
			_strBuild.Append(renderer.sharedMaterial.name);
			if (isRelationLevel)
			{
				_strBuild.Append(RELATION_LEVEL_ATTACH_STR);
				_strBuild.Append(level);
			}
			// Materials that were never cached, and EFFECT keys for levels outside 0 to 3, are
			// skipped.
			if (!material.ContainsKey(_strBuild.ToString())) continue;

			// EFFECT (ダミーマテリアル)を適用すると描画順序が狂うので、修正する。
			int curRenderQueue = renderer.sharedMaterial.renderQueue;

			// Shared materials are swapped, so the renderQueue write below reaches every renderer
			// that uses the same cached material.
			renderer.sharedMaterial = (Material)material[_strBuild.ToString()];
			// The previous renderQueue is written onto the new material so switching styles keeps
			// the draw order.
			renderer.sharedMaterial.renderQueue = curRenderQueue;
		}
	}

	/// <summary>
	/// Recursive step of searchRoute: it checks, pushes, records, recurses into neighbors and pops,
	/// so pointStack holds exactly the caller's path again on return.
	/// </summary>
	private void searchRouteRecursive(GameMainDungeonPoint point, GameMainDungeonPoint prevPoint, uint step, CheckAddRoute checkAdd, CheckIgnoreRoute checkIgnore, Stack<GameMainDungeonPoint> pointStack, List<GameMainDungeonPoint[]> routes)
	{
		Sys.assert(null != checkIgnore, "checkIgnore is null.");
		// 指定されたアトリビュートを持つポイントは除外する。
		if (checkIgnore(point, (uint)pointStack.Count)) {
			// An ignored point is neither recorded nor expanded.
			return;
		}

		pointStack.Push(point);

		// ポイント群を複製し、ルートリストに登録する。
		Sys.assert(null != checkAdd, "checkAdd is null.");
		if (checkAdd(point, (uint)pointStack.Count)) {
			// Stack.ToArray lists the newest point first, so reversing gives start-to-end order.
			GameMainDungeonPoint[] route = pointStack.ToArray();
			System.Array.Reverse(route);
			routes.Add(route);
		}

		// 指定のステップ数まで深さ優先探査する。
		if (pointStack.Count < step) {
			// Recursion stops once the path holds step points.
			List<uint> distinctPointIds = getDistinctPointIds(point.data.data);
			foreach (uint pointId in distinctPointIds) {
				// Only the point just left is skipped, so longer loops can revisit points; the
				// step bound keeps the search finite.
				if (pointId == prevPoint.data.data.pointId) continue;
				GameMainDungeonPoint connectedPoint = getPoint(pointId);
				searchRouteRecursive(connectedPoint, point, step, checkAdd, checkIgnore, pointStack, routes);
			}
		}

		pointStack.Pop();
	}

	/// <summary>
	/// Returns each linked point id once, in connection order, skipping connections without a
	/// linked point; a null point yields an empty list.
	/// </summary>
	private List<uint> getDistinctPointIds(DungeonPoint point)
	{
		List<uint> distinctPointIds = new List<uint>();
		if (point == null) {
			return distinctPointIds;
		}
		point.forEachConnections((connection) =>
		{
			if (connection.linkedPoint == null || distinctPointIds.Contains(connection.linkedPoint.pointId)) {
				return false;
			}
			distinctPointIds.Add(connection.linkedPoint.pointId);
			return false;
		});
		return distinctPointIds;
	}

	private void updateDecoyTime()
	{
		foreach (CharacterDungeonFloor.DecoyData decoy in _floor.decoys) {
			// Adds the elapsed frame seconds, and addProgressTurnDecoyTasks compares this sum with
			// timeLimit.
			decoy.time += Time.deltaTime;
		}
	}

	// ロードシーケンス
	////////////////////////////////////////////////////////////

	// 追加情報の読み込み。
	private void entryLoadMain(FSMSystem fsm)
	{
		// Starts the extra prefab loads whose handles execLoadMain then waits on.
		createAdditivePrefab();
	}

	// 追加情報読み込み完了待ち。
	private FSMSystem.ACTION execLoadMain(FSMSystem fsm)
	{
		ResourceManager rsrcMgr = ResourceManager.getInstance();
		// Returns NOOP to stay in MAIN until the effect material, points, links, decorations and
		// extra prefabs have all loaded, checked in that order.
		if (!rsrcMgr.isLoaded(_styleEffMatHdl)) return FSMSystem.ACTION.NOOP;
		if (!isFinishedLoadingPoints()) return FSMSystem.ACTION.NOOP;
		if (!isFinishedLoadingLinks()) return FSMSystem.ACTION.NOOP;
		if (!isFinishedLoadingDecorations()) return FSMSystem.ACTION.NOOP;
		if (!isLoadedAdditives()) return FSMSystem.ACTION.NOOP;
		// Advances the state machine only after every check above has passed.
		fsm.next();
		return FSMSystem.ACTION.NOOP;
	}
}
