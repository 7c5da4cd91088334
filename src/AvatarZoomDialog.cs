/*
 * Shows a costume scroll list and a skill window for the chosen avatar class. On init the scroll
 * is filled from the parameter with the first choice marked, and on open the view is centred on
 * that choice. Each selection goes to both parameter callbacks and then refreshes the skill window
 * from the avatar master.
 */
using System.Collections;
using UnityEngine;

public class AvatarZoomDialog : AbstractDialog<AvatarZoomDialogParam>
{
	[SerializeField]
	private AvatarUISelectScrollView _selectCostumeScroll;

	[SerializeField]
	private AvatarSkillWindow _skillWindow;

	protected override IEnumerator initDialog()
	{
		Sys.assert(_selectCostumeScroll != null, "selectCostumeScroll is null.");
		Sys.assert(_skillWindow != null, "skillWindow is null.");
		_selectCostumeScroll.init(onSelect);
		_selectCostumeScroll.dataSet(param.costumeDatalist, param.firstChoice);
		yield break;
	}

	protected override void onOpened()
	{
		base.onOpened();
		int index = 0;
		bool isFound = false;
		foreach (CostumeSelectScrollCell.Data costume in param.costumeDatalist)
		{
			// Uses the == operator, which is reference equality unless the Data type overloads it.
			if (costume == param.firstChoice)
			{
				isFound = true;
				break;
			}
			index++;
		}
		// With no match the first cell is centred. For example, a first choice missing from a
		// three-item list centres index 0.
		_selectCostumeScroll.centerOn((!isFound) ? 0 : index);
	}

	protected void onSelect(CostumeSelectScrollCell.Data data)
	{
		param.onSelect(data);
		param.externalChangeAvatar(data);
		MasterClass classData = SingletonBase<DataManager>.getInstance().masterAvatar.getClass(data.classId, data.classGrade, data.pattern);
		_skillWindow.setData(classData);
	}
}
