using UnityEngine;


/// <summary>
/// コラボ用 スキーム。
/// </summary>
public class URLSchemeCollabo : AbstractURLScheme {
	public URLSchemeCollabo( string url ) : base( TYPE.COLLABO, url ) {
		
	}
}
