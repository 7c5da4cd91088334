/*
 * Uses a card against a target: on top of the card uid and game parameters, it serializes the
 * chosen points and units into a JSON target parameter and sends the group number.
 */
using System.Collections.Generic;

/// <summary>
/// カードの使用.
/// </summary>
public class NetworkApiCardUse : AbstractNetworkApiCard
{
	/// <summary>
	/// ターゲット情報.
	/// </summary>
	private CardFunc.Target _target;

	/// <summary>
	/// グループNO.
	/// </summary>
	private uint _groupNo;



	// public methods.
	// ------------------------------------------------------------
	// ============================================================



	// public properties.
	// ------------------------------------------------------------
	/// <summary>
	/// 接続先のパス.
	/// </summary>
	public override string connectPath {
		get {
			return "app/api/card/use";
		}
	}

	/// <summary>
	/// ターゲット情報.
	/// </summary>
	public CardFunc.Target target {
		get {
			return _target;
		}
		set {
			_target = value;
		}
	}

	/// <summary>
	/// グループNO.
	/// </summary>
	public uint groupNo {
		get {
			return _groupNo;
		}
		set {
			_groupNo = value;
		}
	}
	// ============================================================



	// protected methods.
	// ------------------------------------------------------------
	/// <summary>
	/// リクエストを生成して返す.
	/// </summary>
	protected override NetworkRequest createRequest() {
		NetworkRequest request = base.createRequest();

		// A target and a nonzero group number must be set before the request is built.
		Sys.assert(_target != null, "target is null.");
		Sys.assert(_groupNo != 0, "groupNo is null.");
		// Keys appear only for non-null lists, so a target with neither yields "{}"; with point 7
		// and one unit of type 1 and id 42 the value is {"points":["7"],"units":["1,42"]}.
		Dictionary<string, object> dict = new Dictionary<string, object>();
		if (_target.points != null) {
			List<string> points = new List<string>();
			_target.points.ForEach(point => {
				points.Add(point.data.data.pointId.ToString());
			});
			dict.Add("points", points);
		}
		if (_target.units != null) {
			List<string> units = new List<string>();
			_target.units.ForEach(unit => {
				// The unit type enum is cast to its int value and joined with the unit id by a
				// comma.
				units.Add(((int)(unit.unit.unitType)).ToString()+","+unit.unit.unitId);
			});
			dict.Add("units", units);
		}
		// The whole dictionary becomes one JSON string, while group_no is passed as the number
		// itself.
		request.setUrlParam("target", MiniJSON.Json.Serialize(dict));
		request.setUrlParam("group_no", _groupNo);

		return request;
	}
	// ============================================================
}
