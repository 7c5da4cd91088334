/*
 * Holds the title label of the gacha screen's top-left frame. setParam only checks the param type
 * and stores nothing, so setTitle is the only way the shown content changes.
 */
using UnityEngine;

//--------------------------------------------------------------------
//!ガチャオブジェクトプレハブのパラメータ
//--------------------------------------------------------------------
public class GachaUITopLeftObjectParam : AbstractPrefabParam
{
}

//--------------------------------------------------------------------
//! ガチャ画面左上のオブジェクトのプレハブクラス
//--------------------------------------------------------------------
public class GachaUITopLeftObject : AbstractGachaUIObject
{
	// ガチャのタイトル最初
	[SerializeField]
	private UILabel _title;

	public override void setParam( AbstractPrefabParam prefabParam ) {
		GachaUITopLeftObjectParam _ = prefabParam as GachaUITopLeftObjectParam;
		if( _ == null ) {
			return;
		}
	}
	
	/// <summary>
	/// Needs _title assigned in the inspector; Start asserts this.
	/// </summary>
	public void setTitle( string title ) {
		_title.text = title;
	}
	
	//! Use this for initialization
	protected override void Start() {
		base.Start();
		Sys.assert( _title != null, "title is null." );
	}
}
