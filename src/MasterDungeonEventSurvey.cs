/*
 * Holds a survey dungeon point: a sequence of treasure attempts, each marked as succeeded or not,
 * plus a penalty event. updateFromEventParam builds the surveys, creates the penalty event from
 * its id and values, and then forwards any stored result into it. Callers step through the surveys
 * with getCurSurvey and nextSurvey.
 */
using System.Collections.Generic;
using MiniJSON;

// サーヴェイ.
public class MasterDungeonEventSurvey : AbstractMasterDungeonEvent {
	public MasterDungeonEventSurvey() : base(EVENT_ID.SURVEY) {
	}
}


public class DungeonEventSurvey : AbstractDungeonEvent {
	public class Survey
	{
		public Treasure		treasure { get; set; }
		public bool			successed { get; set; }
	}


	Survey[]			  _surveys;
	AbstractDungeonEvent  _penaltyEvent;
	int					  _curIndex;

	public AbstractDungeonEvent  penaltyEvent { get { return _penaltyEvent; } }

	public DungeonEventSurvey(MasterDungeonEventSurvey master, uint[] values) : base(master) {
	}


	public override CockpitIconDungeonPoint.FRAME_TYPE frameType { get { return CockpitIconDungeonPoint.FRAME_TYPE.OTHER; } }
	public override bool buff { get { return false; } }
	public override bool debuff { get { return false; } }
	public override CockpitIconDungeonPoint.ICON_TYPE iconType { get { return CockpitIconDungeonPoint.ICON_TYPE.SEACH; } }


	public override void updateFromEventParam(Dictionary<string, object> eventParam) {
		DataParser.parse<List<object>>(
			eventParam,
			"treasures",
			(treasureDatas) => {
				var surveys = new List<Survey>();

				foreach (Dictionary<string, object> treasureData in treasureDatas) {
					var type = DataParser.parse<long>(treasureData, "treasure_type");
					var id = DataParser.parse<long>(treasureData, "treasure_id");
					var count = DataParser.parse<long>(treasureData, "count");
					var successed = DataParser.parse<bool>(treasureData, "successed");

					var treasure = new Treasure();
					// Survey treasures are always built at rank C with the last argument 0,
					// whatever the server sends.
					treasure.setTreasure((Treasure.TYPE)type, (uint)id, Treasure.RANK.C, (uint)count, 0);

					var survey = new Survey();
					survey.treasure = treasure;
					survey.successed = successed;
					surveys.Add(survey);
				}

				_surveys = surveys.ToArray();
				// A fresh treasures list restarts the walk from the first survey.
				_curIndex = 0;
			}
		);

		DataParser.parse<Dictionary<string, object>>(
			eventParam,
			"negative_event",
			(eventData) => {
				var dm = SingletonBase<DataManager>.getInstance();
				var id = DataParser.parse<uint>(eventData, "event_id");
				var valueNumbers = DataParser.parse<List<object>>(eventData, "value");
				var values = new List<uint>();
				// Values arrive as JSON numbers (long) and are cast to uint for the event factory.
				foreach (long valueNumber in valueNumbers) {
					values.Add((uint)valueNumber);
				}
				var masterEvent = dm.masterDungeonEvent.get(id);
				_penaltyEvent = DungeonEventFactory.create(masterEvent, values.ToArray());
			}
		);

		
		DataParser.parse<string>(
			eventParam,
			"event_result",
			(resultJson) => {
				if (string.IsNullOrEmpty(resultJson)) {
					return ;	
				}
				var eveResult = Json.Deserialize(resultJson) as Dictionary<string, object>;
				Sys.assert(eveResult != null, "event result deserialize failed.");
				// The result can only be applied after negative_event has created the penalty
				// event, in this call or an earlier one.
				Sys.assert(_penaltyEvent != null, "penalty event is not created.");

				_penaltyEvent.updateFromEventParam(eveResult);
			}
		);
	}
	

	// 現在進行中のサーヴェイイベントデータを取得.
	public Survey getCurSurvey() {
		// Returns null before treasures are parsed and once nextSurvey has moved past the last
		// entry; e.g. with 3 surveys, the third nextSurvey call leaves the index at 3 and this
		// returns null.
		if (_surveys == null || _curIndex < 0 || _curIndex >= _surveys.Length) {
			return null;
		}
		return _surveys[_curIndex];
	}

	// 次のサーヴェイイベントへ.
	public void nextSurvey() {
		_curIndex++;
	}
}
