/*
 * Records a dungeon action log entry of a given type against a target code, on top of the
 * parameters NetworkApiDungeonUpdateStatus builds. Type and target are set at construction; option
 * and opened point ids are optional.
 */
using System;
using System.Collections.Generic;

public class NetworkApiDungeonCreateActionLog : NetworkApiDungeonUpdateStatus{

	private const string OPENED_POINTS_PARAM_DELIM = ",";

	private DungeonActionLog.DeltaData.TYPE _type;

	private string _targetCode; // 対象名

	private string _option;

	private List<uint> _openedPointIds = new List<uint>();

	public NetworkApiDungeonCreateActionLog( DungeonActionLog.DeltaData.TYPE type, string targetCode ){
		// An undefined type value or an empty target code fails here, before any request is built.
		Sys.assert( Enum.IsDefined( typeof(DungeonActionLog.DeltaData.TYPE), type ), "undefined type. " + type );
		Sys.assert( ! string.IsNullOrEmpty( targetCode ), "targetCode is null." );
		_type = type;
		_targetCode = targetCode;
	}

	public override string connectPath {
		get{ return "app/api/dungeon/create_action_log"; }
	}

	public DungeonActionLog.DeltaData.TYPE type {
		get{ return _type; }
	}

	public string targetCode {
		get{ return _targetCode; }
	}

	public string option {
		get{ return _option; }
		set{ _option = value; }
	}

	public List<uint> openedPointIds {
		get{ return _openedPointIds; }
		set{ _openedPointIds = value; }
	}

	protected override NetworkRequest createRequest() {
		NetworkRequest request = base.createRequest();

		request.setUrlParam( "type", ((uint)_type).ToString() );
		request.setUrlParam( "target_code", _targetCode );
		// option is sent only when it is non-empty.
		if( ! string.IsNullOrEmpty( _option ) ) {
			request.setUrlParam( "option", _option );
		}

		// Opened point ids 12 and 40 become "12,40"; an empty list leaves the parameter out.
		if( _openedPointIds.Count > 0 ) {
			string param = string.Empty;
			_openedPointIds.ForEach(( uint openedPointId ) => {
				param += openedPointId.ToString() + OPENED_POINTS_PARAM_DELIM;
			} );
			request.setUrlParam( "opened_point_ids", param.Substring( 0, param.Length - OPENED_POINTS_PARAM_DELIM.Length ) );
		}

		return request;
	}
}
