/*
 * Lists a sub-mission's top rankers in a vertical scroll view whose icons fill in later. For each
 * ranker, a cell data entry is added right away. A task is also queued that asks AvatarIconManager
 * for the character's icon texture and stores it in that entry when the callback fires. Update
 * runs the task queue every frame, and the task's second delegate returns CONTINUE until the
 * callback has run, then repositions the list and returns BREAK.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionClearTopRankerDialog : AbstractDialog<MissionClearTopRankerDialogParam>
{
	//	Const
	private const uint SCROLL_VIEW_OBJ = 4u;

	//	Field
	[SerializeField]
	private SavingObjectScrollView _scrollView = null;
	[SerializeField]
	private GameObject _missionDialogTopRankerCell = null;
	[SerializeField]
	private Vector2 _listAlignmentOffset = Vector2.zero;
	private TaskQueue _taskQ = new TaskQueue();


	//	Method
	protected override IEnumerator initDialog()
	{
		Sys.assert(_scrollView != null, "scroll View is null.");
		Sys.assert(_missionDialogTopRankerCell != null, "mission Dialog Bonus Cell is null.");

		_scrollView.init<MissionTopRankerDialogCell.Data, MissionTopRankerDialogCell>(_missionDialogTopRankerCell, SCROLL_VIEW_OBJ, 1u, UIScrollView.Movement.Vertical);

		createTopRankerScrollview();

		yield break;
	}


	private void Update()
	{
		_taskQ.execute();
	}


	private void createTopRankerScrollview()
	{
		var player = SingletonBase<DataManager>.getInstance().player;


		foreach (var ranker in param.subMission.topRankers)
		{
			// The character is resolved now, outside the lambdas, so each queued task captures
			// this ranker's own character.
			var character = player.get(ranker.Value.characterCode).findCharacterByCode(ranker.Value.characterCode);
			var data = new MissionTopRankerDialogCell.Data(ranker.Value);
			// Declared inside the loop, so each ranker gets its own flag, shared by the load
			// callback that sets it and the completion check that polls it.
			var onLoaded = false;

			_scrollView.addData(data, _listAlignmentOffset);

			_taskQ.add(
				new Task(()=>
					{
						var avatarIconManager = SingletonBaseWithGameObject<AvatarIconManager>.getInstance();

						avatarIconManager.create(character, (tex) =>
							{
								data.charaIcon = tex;
								onLoaded = true;
							});
					},
					()=>
					{

						if(!onLoaded)
						{
							return TaskSystem.RESULT.CONTINUE;
						}

						// The list is laid out again after each icon arrives.
						_scrollView.reposition();
						return TaskSystem.RESULT.BREAK;
					}
				)
			);
		}
	}
}
