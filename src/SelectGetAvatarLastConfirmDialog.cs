/*
 * Final yes/no step before receiving an avatar class. It shows the title, class name and grade
 * badge from its parameters. Both buttons close the dialog and run decide or cancel from inside
 * the close callback, skipping whichever is null.
 */
using System;
using System.Collections;
using UnityEngine;

public class SelectGetAvatarLastConfirmDialog : AbstractDialog<SelectGetAvatarLastConfirmDialogParam>
{
	[SerializeField] private UILabel _title = null;
	[SerializeField] private UILabel _class = null;
	[SerializeField] private GameObject _gradeParent = null;
	[SerializeField] private RankingGradeIcon.DISP_TYPE _dispType = RankingGradeIcon.DISP_TYPE.NORMAL;

	public void onClickDecide()
	{
		UIInteractionUtils.clickDecideButtonProc(
		() =>
		{
			// The callback is handed to close, so decide runs as part of closing; close's result
			// chooses the button sound.
			return close(() =>
			{
				if(param.decide != null){param.decide();};
			});
		});
	}

	public void onClickCancel()
	{
		UIInteractionUtils.clickCancelButtonProc(
		() =>
		{
			return close(() =>
			{
				if(param.cancel != null){param.cancel();};
			});
		});
	}

	protected override IEnumerator initDialog()
	{
		Sys.assert(_title != null, "title is null.");
		Sys.assert(_class != null, "class is null.");
		Sys.assert(_gradeParent != null, "grade is null.");

		updateContent();

		yield break;
	}

	private void updateContent()
	{
		_title.text = param.title;
		_class.text = param.masterClass.name;
		// The badge is built from the class's own grade, not from a ranking grade.
		UIClassGrade.setGradePrefab(_gradeParent.transform, param.masterClass.grade, _dispType);
	}
}

public class SelectGetAvatarLastConfirmDialogParam : AbstractDialogParam
{
	private MasterClass _class = null;
	private Action _decide = null;
	private Action _cancel = null;
	private string _title = string.Empty;

	public string title
	{
		get
		{
			return _title;
		}
		set
		{
			_title = value;
		}
	}

	public MasterClass masterClass
	{
		get
		{
			return _class;
		}
		set
		{
			_class = value;
		}
	}

	public Action decide
	{
		get
		{
			return _decide;
		}
		set
		{
			_decide = value;
		}
	}

	public Action cancel
	{
		get
		{
			return _cancel;
		}
		set
		{
			_cancel = value;
		}
	}
}
