/*
 * Shows one event row in the roulette list: its jewel icon and its name. It also shows the turn
 * count when the event maps to a condition with a nonzero turn value. Negative events look up
 * their condition in the debuff table and the others in the buff table.
 */
using UnityEngine;

public class MonolithRouletteCell : AbstractScrollObject<MonolithRoulette.CellData>
{
	[SerializeField]
	private MonolithRouletteJewel _icon = null;

	[SerializeField]
	private UILabel _eventName = null;

	[SerializeField]
	private UILabel _eventVal = null;

	protected override void Start()
	{
		base.Start();
		Sys.assert(_icon != null, "icon is null.");
		Sys.assert(_eventName != null, "eventName is null.");
		Sys.assert(_eventVal != null, "eventVal is null.");
	}

	/// <summary>
	/// The turn label is hidden when no condition is found, when the condition has no turn index,
	/// or when the spec's turn value is 0. Otherwise it shows the turn from CellData with a T
	/// suffix, e.g. 3T.
	/// </summary>
	protected override void updateView()
	{
		bool isNega = (data.randomEvent.selection == (uint)MasterDungeonRandomEvent.SELECTION.NEGA);
		_icon.setIcon(data.randomEvent, isNega);

		_eventName.text = data.randomEvent.dispValue;

		AbstractUnit.CONDITION condition = AbstractUnit.CONDITION.NONE;
		if (isNega)
		{
			if (GameMainDungeonEventDebuff.EVENT.ContainsKey((AbstractMasterDungeonEvent.EVENT_ID)data.randomEvent.id))
			{
				GameMainDungeonEventDebuff.EventDetail eventDetail = (GameMainDungeonEventDebuff.EventDetail)GameMainDungeonEventDebuff.EVENT[(AbstractMasterDungeonEvent.EVENT_ID)data.randomEvent.id];
				condition = eventDetail.condition;
			}
		}
		else
		{
			if (DungeonEventBuff.EVENT.ContainsKey((AbstractMasterDungeonEvent.EVENT_ID)data.randomEvent.id))
			{
				condition = (AbstractUnit.CONDITION)DungeonEventBuff.EVENT[(AbstractMasterDungeonEvent.EVENT_ID)data.randomEvent.id];
			}
		}

		if (condition != AbstractUnit.CONDITION.NONE)
		{
			// Looks up the condition's spec from the event's first two values, so values needs at
			// least two entries here.
			MasterConditionSpec.ConditionSpecDetail specDetail = SingletonBase<DataManager>.getInstance().masterConditionSpec.get(data.randomEvent.values[0], condition, data.randomEvent.values[1]);
			if (!AbstractUnit.ConditionParam.EFF_TURN_INDEX_TABLE.ContainsKey(condition))
			{
				_eventVal.gameObject.SetActive(false);
			}
			else
			{
				int turnIndex = (int)AbstractUnit.ConditionParam.EFF_TURN_INDEX_TABLE[condition];

				if (specDetail.values[turnIndex] == 0)
				{
					_eventVal.gameObject.SetActive(false);
				}
				else
				{
					_eventVal.text = data.turn.ToString() + "T";
				}
			}
		}
		else
		{
			_eventVal.gameObject.SetActive(false);
		}
	}
}
