/*
 * Top frame of the gacha screen that holds the gacha type buttons. It exposes the button array to
 * callers and shows or hides all buttons at once through their shared parent. setParam only checks
 * the param type and keeps nothing.
 */
using UnityEngine;

public class GachaUITopObjectParam : AbstractPrefabParam
{
	[SerializeField]
	private GachaUI _ui;
	public GachaUI ui { get { return _ui; } }
	
}

public class GachaUITopObject : AbstractGachaUIObject
{
	// ガチャタイプのボタン
	[SerializeField]
	private OrderChoicesButton[] _gachaButtons;
	
	// ガチャタイプのボタンの親
	[SerializeField]
	private GameObject _gachaButtonsParent;

	public OrderChoicesButton[] gachaButtons { get { return _gachaButtons; } }

	public override void setParam( AbstractPrefabParam prefabParam ) {
		GachaUITopObjectParam _ = prefabParam as GachaUITopObjectParam;
		if( _ == null ) {
			return;
		}
	}

	/// <summary>
	/// Toggling the parent hides every button together without changing each button's own active
	/// flag.
	/// </summary>
	public void setButtonsActive( bool active ) {
		_gachaButtonsParent.SetActive( active );
	}

	//! Use this for initialization
	protected override void Start() {
		base.Start();
		Sys.assert( _gachaButtons != null, "gachaButtons is null." );
		Sys.assert( _gachaButtonsParent != null, "gachaButtonsParent is null." );
	}

}
