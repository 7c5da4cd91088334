/*
 * Lists the real players fighting an enemy in a scrollable grid. The enemy must be set before
 * init, because init rebuilds the rows from that enemy's in-battle characters and then collects
 * their cells. frameIn and frameOut play the window's open and close tweens. setCellsCollider
 * turns every row's collider on or off.
 */
using System.Collections.Generic;
using UnityEngine;

public class CockpitSimpleRPCListController : AbstractPrefab, IBattleCockpitPrefab {
	[SerializeField]
	private UIScrollView _scrollView;
	[SerializeField]
	private UIGrid _grid;
	[SerializeField]
	private TweenersPlayer _windowOpenCloseTP;
	[SerializeField]
	private GameObject _realPCElementPrefab;
	[SerializeField]
	private UISprite _topArrow;
	[SerializeField]
	private UISprite _underArrow;

	private CockpitSimpleRPCCell[] _cells = null;
	private bool _isInit = false;
	private Enemy _enemy = null;

	public bool isInit {
		get { return _isInit; }
	}

	public Enemy enemy {
		set { _enemy = value; }
	}

	public BattleCockpit.Button[] battleCockpitButtons {
		get { return null; }
	}

	public override void init() {
		base.init();
		createRealPCList();
		_isInit = true;
		// The cells are collected after the rows are built. With no rows this is an empty array,
		// so setCellsCollider does nothing.
		_cells = _grid.GetComponentsInChildren<CockpitSimpleRPCCell>();
	}

	public void frameIn() {
		_windowOpenCloseTP.playStartTweenerList();
	}

	public void frameOut() {
		_windowOpenCloseTP.playEndTweenerList();
	}

	/// <summary>
	/// True while the open tween's start list is still running.
	/// </summary>
	public bool isStartFramin() {
		return !_windowOpenCloseTP.isStartTweenerListEnded();
	}

	public void setCellsCollider(bool enable) {
		foreach (CockpitSimpleRPCCell cell in _cells) {
			cell.setboxColliderEnable(enable);
		}
	}

	public void clearIsInit() {
		_isInit = false;
	}

	/// <summary>
	/// Only the position is taken from the param.
	/// </summary>
	public override void setParam(AbstractPrefabParam prefabParam) {
		var param = prefabParam as CockpitSimpleRPCListControllerParam;
		if (param == null) {
			return;
		}
		transform.localPosition = param.localPosition;
	}

	private void Start() {
		Sys.assert(_scrollView != null, "ScrollView is null.");
		Sys.assert(_grid != null, "Grid is null.");
		Sys.assert(_windowOpenCloseTP != null, "WindowTP is null.");
		Sys.assert(_realPCElementPrefab != null, "RealPC Element Prefab is null.");
	}

	private void createRealPCList() {
		TransformExtension.DestroyChildren(_grid.transform);
		// Detaching takes the old rows out of the grid right away, so the reposition and the cell
		// lookup in init see only the new rows even if their destruction is deferred.
		_grid.transform.DetachChildren();
		List<AbstractCharacter> inBattleCharas = _enemy.inBattleCharacters;
		if (inBattleCharas.Count <= 0) {
			dispArrow(false);
			return;
		}

		// Arrows show whenever any character is in battle, even if none of them is a real player.
		dispArrow(true);
		// Rank numbers count only real players, starting at 1, in list order. Example: real,
		// non-real, real gives ranks 1 and 2.
		uint rankersNo = 1;
		foreach (AbstractCharacter chara in inBattleCharas) {
			var realChara = chara as RealPlayerCharacter;
			if (realChara == null) {
				continue;
			}
			var obj = Instantiate(_realPCElementPrefab) as GameObject;
			Sys.assert(obj != null, "Cant create the RealPC Element.");
			var comp = obj.GetComponent<CockpitSimpleRPCCell>();
			Sys.assert(comp != null, "CockpitRealPlayerCell is not added.");
			comp.init(rankersNo, realChara);
			obj.transform.parent = _grid.transform;
			obj.transform.localScale = Vector3.one;
			rankersNo++;
		}

		// After the grid lays out the new rows, the scroll view is reset to fit them.
		_grid.onReposition = delegate() {
			_scrollView.ResetPosition();
		};
		_grid.Reposition();
	}

	private void dispArrow(bool active) {
		_topArrow.gameObject.SetActive(active);
		_underArrow.gameObject.SetActive(active);
	}
}
