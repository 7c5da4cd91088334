/*
 * Requests server-saved data for a chosen set of DataManager types, kept as bits in a 64-bit enum
 * set until the request is built.
 */
using System.Collections;

public class NetworkApiDataGet : AbstractNetworkGameApi {
	
	private EnumBit64<DataManager.TYPE> _typeBits = new EnumBit64<DataManager.TYPE>();

	public override string connectPath {
		get { return "app/api/data/get"; }
	}

	public void addDataType( params DataManager.TYPE[] types ) {
		foreach( DataManager.TYPE type in types ) {
			// Types with no server key in SVR_KEYS are skipped, so they can be neither requested
			// nor cleared.
			if( ! ServerSaveDataManagerExtension.SVR_KEYS.ContainsKey( type ) ) {
				continue;
			}
			_typeBits.up( type );
		}
	}

	public void removeDataType( params DataManager.TYPE[] types ) {
		foreach( DataManager.TYPE type in types ) {
			if( ! ServerSaveDataManagerExtension.SVR_KEYS.ContainsKey( type ) ) {
				continue;
			}
			_typeBits.drop( type );
		}
	}
	
	protected override NetworkRequest createRequest() {
		NetworkRequest request = base.createRequest();
		
		string types = string.Empty;
		// Loops over SVR_KEYS rather than the bit set, so the server keys are comma-joined in the
		// dictionary's enumeration order. At least one type must be selected.
		foreach( DictionaryEntry entry in ServerSaveDataManagerExtension.SVR_KEYS ) {
			if( ! _typeBits.isUp( (DataManager.TYPE)entry.Key ) ) {
				continue;
			}
			types += entry.Value + ",";
		}
		Sys.assert( types.Length > 0, "type is not set." );
		types = types.Substring(0, types.Length - 1);
		request.setUrlParam( "types", types );

		return request;
	}
}
