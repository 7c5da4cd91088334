/*
 * Fills a two-line event cut-in and tints both labels and the separator line. One overload takes a
 * dungeon event, one a status condition with a turn change, and one an enemy floor skill.
 */
using UnityEngine;

public class EventCutIn : AbstractCutInEffect
{
	[SerializeField]
	private UILabel _labelTop;

	[SerializeField]
	private UILabel _labelUnder;

	[SerializeField]
	private UISprite _line;

	public void setEventCut(AbstractMasterDungeonEvent eventData, string replaceParam = null)
	{
		// Uses white as the default tint.
		setEventCut(eventData, Color.white, replaceParam);
	}

	public void setEventCut(AbstractMasterDungeonEvent eventData, Color color, string replaceParam = null)
	{
		// A null event leaves the labels and line as they were.
		if (eventData != null)
		{
			// The event name is placed into the localized M0543 template by
			// UIFormat.replaceEventName.
			_labelTop.text = UIFormat.replaceEventName(SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.DUNGEON.M0543).msg, eventData.name);
			_labelTop.color = color;
			_labelUnder.text = eventData.cutInMessage;
			_labelUnder.color = color;
			// Every "<<p>>" in the event's cut-in message is replaced with replaceParam when one
			// is given.
			if (replaceParam != null)
			{
				_labelUnder.text = _labelUnder.text.Replace("<<p>>", replaceParam);
			}
			_line.color = color;
		}
	}

	public void setEventCut(AbstractUnit.CONDITION condition, Color color, uint beforeTurn, uint afterTurn)
	{
		_labelTop.text = AbstractUnit.getConditionName(condition);
		_labelTop.color = color;
		// Shows the turn change, so beforeTurn 5 and afterTurn 3 produce "... : 5 → 3" after the
		// fixed prefix.
		_labelUnder.text = "残りターン : " + beforeTurn + " → " + afterTurn;
		_labelUnder.color = color;
		_line.color = color;
	}

	/// <summary>
	/// The floor-skill overload always draws in white.
	/// </summary>
	public void setEventCut(MasterEnemyFloorSkill floorSkill)
	{
		_labelTop.text = floorSkill.name;
		_labelTop.color = Color.white;
		_labelUnder.text = floorSkill.desc;
		_labelUnder.color = Color.white;
		_line.color = Color.white;
	}

	private void Start()
	{
		Sys.assert(_labelTop != null, "label top is null.");
		Sys.assert(_labelUnder != null, "label under is null.");
		Sys.assert(_line != null, "line is null.");
	}
}
