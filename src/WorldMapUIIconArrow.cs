/// <summary>
/// Keeps an arrow sprite on the border of a rectangle, turned toward a followed dungeon icon. init
/// parents it, sets its depth, stores the rectangle and places it once. After that, Update shows
/// the sprite only while the icon's dungeon is noticed or appeared, and places it again every
/// frame.
/// </summary>
public class WorldMapUIIconArrow : UnityEngine.MonoBehaviour {
	#region Public Const Property
	private const float ARROW_PLACEMENT_RADIUS = 150;
	/// <summary>
	/// Fixed sprite depth applied in init.
	/// </summary>
	private const int ARROW_ICON_DEPTH = 9;
	#endregion // Public Const Property


	#region Public Property
	[UnityEngine.SerializeField]
	private UISprite _sprite;

	/// <summary>
	/// Set by init; Update and reposition read it without a null check, so init must run before the
	/// first Update.
	/// </summary>
	private WorldMapUIIconDungeon _followIcon = null;

	/// <summary>
	/// Border rectangle, centred on the parent's origin, whose edges the arrow slides along.
	/// </summary>
	private UnityEngine.Rect _rect;
	#endregion // Public Property


	#region Public Method Property
	public int width {
		get { return _sprite.width; }
	}

	public int height {
		get { return _sprite.height; }
	}
	#endregion // Public Method Property


	#region Public Method
	public void init(
		UnityEngine.Transform parent,
		WorldMapUIIconDungeon icon,
		UnityEngine.Rect rect)
	{
		Sys.assert(_sprite != null, "sprite is null.");
		Sys.assert(parent != null, "Parent is null.");
		Sys.assert(icon != null, "Icon is null.");

		this.transform.parent = parent;
		this.transform.localScale = UnityEngine.Vector3.one;

		_followIcon = icon;
		_sprite.depth = ARROW_ICON_DEPTH;
		_rect = rect;

		this.reposition();
	}
	#endregion // Public Method


	#region Private Method
	/// <summary>
	/// Visibility follows the same flags as WorldMapUIIconDungeon.isEnabled, and the SetActive call
	/// only happens when the state changes.
	/// </summary>
	private void Update()
	{
		var dungeon = _followIcon.dungeon;

		var isDisp = (dungeon.isNotice || dungeon.isAppear);
		if (_sprite.gameObject.activeSelf != isDisp) {
			_sprite.gameObject.SetActive(isDisp);
		}

		this.reposition();
	}

	// コントローラーの座標からアイコンの表示場所を計算する
	// エイヤーで計算しているので見通し悪いです
	private void reposition()
	{
		// 角度を保持
		var toIconVec = _followIcon.pos;
		var normalVec = toIconVec;

		// 枠情報を算出
		var halfWidth  = _rect.width * 0.5f;
		// The rectangle is treated as centred on the origin, so its corners are plus or minus half
		// the size on each axis.
		var halfHeight = _rect.height * 0.5f;

		// 枠の座標情報をベクトルに変換
		var topLeft = new UnityEngine.Vector3(-halfWidth, halfHeight);
		var bottomLeft = new UnityEngine.Vector3(-halfWidth, -halfHeight);
		var topRight = new UnityEngine.Vector3(halfWidth, halfHeight);
		var bottomRight = new UnityEngine.Vector3(halfWidth, -halfHeight);

		// 角度を z 軸を使った回転クォータニオンに変換し回転させる
		normalVec.Normalize();
		var baseVec = new UnityEngine.Vector3(0, 1, 0);
		// Acos of the dot with +Y gives an unsigned angle from 0 to π. For an icon at (1,0) it
		// gives π/2, the cross product's z is -1, so the sign flips to -90° and the arrow turns
		// clockwise to point right.
		var radian = UnityEngine.Mathf.Acos(UnityEngine.Vector3.Dot(baseVec, normalVec));
		var cross = UnityEngine.Vector3.Cross(baseVec, normalVec);
		if(cross.z < 0) {
			radian *= -1;
		}
		UnityEngine.Vector3 angle = new UnityEngine.Vector3(0, 0, radian*UnityEngine.Mathf.Rad2Deg);
		this.transform.eulerAngles = angle;

		// トラック情報のどこに接触するのか計算し、その位置にアローを表示する
		if (this.calcPos(bottomLeft, topLeft, toIconVec) == true) { return; }
		if (this.calcPos(topLeft, topRight, toIconVec) == true) { return; }
		if (this.calcPos(topRight, bottomRight, toIconVec) == true) { return; }
		if (this.calcPos(bottomRight, bottomLeft, toIconVec) == true) { return; }
	}

	// 枠情報に矢印の位置を当てはめる段階が必要なので計算処理を分割
	private bool calcPos(
		UnityEngine.Vector3 basePos,
		UnityEngine.Vector3 vec,
		UnityEngine.Vector3 toIconVec)
	{
		var result = UnityEngine.Vector2.zero;
		// Tests the line from the origin toward the icon position against the edge, given as a
		// start point plus the direction vec - basePos. On a hit, the point returned becomes the
		// arrow's local position.
		if (UIMathf.hitTest(
			UnityEngine.Vector3.zero,
			toIconVec,
			basePos,
			vec - basePos,
			out result) == false) {
			return false;
		}

		this.transform.localPosition = result;
		return true;
	}
	#endregion // Private Method
}
