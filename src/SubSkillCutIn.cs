/*
 * Cut-in effect whose top and bottom labels show the skill name and message passed to
 * setSkillData; Start asserts that both labels are assigned.
 */
using UnityEngine;

public class SubSkillCutIn : AbstractCutInEffect
{
	[SerializeField]
	private UILabel _labelTop;
	[SerializeField]
	private UILabel _labelUnder;
	
	public void setSkillData(string skillName, string skillMessage)
	{
		this._labelTop.text = skillName;
		this._labelUnder.text = skillMessage;
	}
	
	private void Start()
	{
		Sys.assert(this._labelTop != null, "label top is null.");
		Sys.assert(this._labelUnder != null, "label under is null.");
	}
}
