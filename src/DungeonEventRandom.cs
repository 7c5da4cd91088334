/*
 * Holds a dungeon point whose outcome is picked from several random events sent by the server.
 * updateFromEventParam fills the candidate list, a per-question value table and the chosen index,
 * then builds the chosen outcome as either a nested dungeon event or a cooperation card. The keys
 * are parsed in a fixed order because resolving the chosen index reads the candidate list through
 * randomEvent, and forwarding the result reads the nested event built from it. getRouletteList
 * builds a list that alternates positive and negative candidates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

// ランダムイベント
public class DungeonEventRandom : AbstractDungeonEvent {
	const int EVENT_MAX_COUNT = 3;

	MasterDungeonRandomEvent[]	_events;
	int							_fixedEventIdx;
	AbstractDungeonEvent		_fixedEvent;
	MasterCard					_fixedCard;
	/// <summary>
	/// Maps the option question id to the uint picked out of each event_params entry; only the
	/// first value seen for a key is kept.
	/// </summary>
	Hashtable					_eventsParams = new Hashtable();


	public MasterDungeonRandomEvent[]	events { get { return _events; } }
	public int							fixedEventIdx { get { return _fixedEventIdx; } }
	public AbstractDungeonEvent			fixedEvent { get { return _fixedEvent; } }
	public MasterCard					fixedCard { get { return _fixedCard; } }
	public Hashtable					eventsParams { get { return _eventsParams; } }

	/// <summary>
	/// Returns null until the events key has been parsed; otherwise returns the chosen candidate,
	/// with the index asserted to lie within the array.
	/// </summary>
	public MasterDungeonRandomEvent	randomEvent {
		get {
			if (_events == null) {
				return null;
			}
			
			Sys.assert(_fixedEventIdx >= 0 && _fixedEventIdx < _events.Length, "fixed event index is out of range events. index : " + _fixedEventIdx);
			return _events[_fixedEventIdx];
		}
	}

	
	public DungeonEventRandom(MasterDungeonEventRandom master, uint[] values) : base(master) {
	}


	public override CockpitIconDungeonPoint.FRAME_TYPE frameType { get { return CockpitIconDungeonPoint.FRAME_TYPE.OTHER; } }
	public override bool buff { get { return false; } }
	public override bool debuff { get { return false; } }
	public override CockpitIconDungeonPoint.ICON_TYPE iconType { get { return CockpitIconDungeonPoint.ICON_TYPE.MONOLITH; } }


	public override void updateFromEventParam(Dictionary<string, object> eventParam) {
		var dm = SingletonBase<DataManager>.getInstance();


		DataParser.parse<List<object>>(
			eventParam,
			"events",
			(eventDatas) => {
				var player = dm.player.getMine();
				var pc = player.getCurrentPlayerCharacter();
				var dungeon = dm.masterDungeon.get(pc.dungeon.dungeonId);

				var events = new List<MasterDungeonRandomEvent>();
				// Each entry only contributes its unique_id; the full definition comes from the
				// master data of the current character's dungeon.
				foreach (Dictionary<string, object> rndEvent in eventDatas) {
					var uid = DataParser.parse<uint>(rndEvent, "unique_id");
					events.Add(dungeon.getRndEvent(uid));
				}

				_events = events.ToArray();
			}
		);

		DataParser.parse<List<object>>(
			eventParam,
			"event_params",
			(eventDatas) => {
				_eventsParams.Clear();

				foreach (var oneQuestionResult in eventDatas) {
					// Each entry is itself a JSON string, and its values are read by position: the
					// first is a condition code, the second a collection, the third the option
					// question id.
					var oneResult = Json.Deserialize(oneQuestionResult as string) as Dictionary<string, object>;
					Sys.assert(oneResult != null, "eventResult deserialize failed.");
					var values = oneResult.ToValueList();
					var condidion = int.Parse(values[0] as string);
					// The condition code selects which element of the second value's collection is
					// read; e.g. if the table maps the condition to 2, valArray[2] is parsed as
					// the stored uint.
					var questionInedx = (int)(AbstractUnit.ConditionParam.EFF_TURN_INDEX_TABLE[(AbstractUnit.CONDITION)condidion]);
					var valObj = values[1] as ICollection<object>;
					object[] valArray = new object[valObj.Count];

					valObj.CopyTo(valArray, 0);
					var val = uint.Parse(valArray[questionInedx].ToString());

					var optionQid = int.Parse(values[2].ToString());
					if (!_eventsParams.ContainsKey(optionQid)) {
						_eventsParams.Add(optionQid, val);
					}
				}
			}
		);

		DataParser.parse<int>(
			eventParam,
			"fixed_event_idx",
			(index) => {
				_fixedEventIdx = index;
				// Reads through randomEvent, so this needs _events from the events key parsed
				// above.
				var fixedEvent = randomEvent;
				switch (fixedEvent.type) {
					case MasterDungeonRandomEvent.TYPE.DUNGEON_EVENT: {
						// ダンジョンイベント.
						var masterRndEvent = dm.masterDungeonEvent.get(fixedEvent.id);
						_fixedEvent = DungeonEventFactory.create(masterRndEvent, fixedEvent.values);
					} break;
					case MasterDungeonRandomEvent.TYPE.COOP_CARD: {
						// 協力カードイベント.
						_fixedCard = dm.masterCard.get(fixedEvent.id);
					} break;
				}
			}
		);

		//解答の取得
		if (randomEvent == null) {
			return;
		}
		// The result is forwarded only for nested dungeon events: the JSON is deserialized and
		// handed to that event's own updateFromEventParam, and an empty string leaves the event
		// untouched.
		switch (randomEvent.type) {
			case MasterDungeonRandomEvent.TYPE.DUNGEON_EVENT: {
				DataParser.parse<string>(
					eventParam,
					"event_result",
					(resultJson) => {
						if (string.IsNullOrEmpty(resultJson)) {
							return;	
						}
						var eveResult = Json.Deserialize(resultJson) as Dictionary<string, object>;
						Sys.assert(eveResult != null, "eventResult deserialize failed.");
						if (_fixedEvent != null) {
							_fixedEvent.updateFromEventParam(eveResult);
						}
					}
				);
			} break;
			case MasterDungeonRandomEvent.TYPE.COOP_CARD: {
				// 協力カードイベントでは何もしていない
			} break;
		}
	}


	// rouletteListを作る
	MasterDungeonRandomEvent[] getRouletteList(List<MasterDungeonRandomEvent> events) {
		var list = new List<MasterDungeonRandomEvent>();
		var nega = new List<MasterDungeonRandomEvent>();
		var posiEvents = new List<MasterDungeonRandomEvent>();
		var generateCountMin = 0;

		foreach(var e in events) {
			// A selection of 0 marks a negative candidate; any other value counts as positive.
			if(e.selection == 0) { 
				nega.Add(e); 
			} else {
				posiEvents.Add(e); 
			}
		}
		// The pair count is the smaller group size, capped at EVENT_MAX_COUNT; e.g. 5 positive and
		// 2 negative give 2 pairs, so 4 entries.
		if(posiEvents.Count >= nega.Count) {
			generateCountMin = Mathf.Min(EVENT_MAX_COUNT, nega.Count);
		} else {
			generateCountMin = Mathf.Min(EVENT_MAX_COUNT, posiEvents.Count);
		}

		Sys.assert(posiEvents.Count > 0, "positive events is nothing.");
		Sys.assert(nega.Count > 0, "negative events is nothing.");

		// The output alternates positive then negative, taking candidates from the front of each
		// group in their input order.
		for(var i = 0; i < generateCountMin; i++) {
			list.Add(posiEvents[i]);
			list.Add(nega[i]);
		}

		return list.ToArray();
	}
}
