/*
 * Builds a world map entry request; when a collabo URL scheme is pending its URL is sent, and the
 * scheme is removed only after the connection succeeds.
 */
using UnityEngine;
public static class NetworkApiUtils
{
	public static NetworkApiWorldMapEntry	createApiWorldMapEntry(URLSchemeManager urlSchemeMgr = null)
	{
		NetworkApiWorldMapEntry entry = new NetworkApiWorldMapEntry();
		
		if( urlSchemeMgr != null) {
			URLSchemeCollabo collaboUrlScheme = urlSchemeMgr.getCollaboUrlScheme();
			if(collaboUrlScheme != null) {
				entry.urlScheme = collaboUrlScheme.url;
				entry.successConnectCallback =
					(NetworkRequest req, NetworkResponse res) => {
						urlSchemeMgr.removeUrlScheme(collaboUrlScheme);
					};
			}
		}
		
		return entry;
	}
}
