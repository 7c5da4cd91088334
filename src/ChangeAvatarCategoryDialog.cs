/*
 * Lists avatar categories in a scrolling grid. On init it creates one category object for each
 * class returned by the avatar master, queues each object's setup tasks and lays out the grid, and
 * Update then runs those tasks each frame. Tapping a category closes the dialog and passes the
 * tapped type id to the parameter's callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChangeAvatarCategoryDialog : AbstractDialog<ChangeAvatarCategoryDialogParam>
{
	[SerializeField]
	private UIScrollView _scrollView;

	[SerializeField]
	private UIGrid _grid;

	[SerializeField]
	private GameObject _avatarCategoryPrefab;

	private TaskQueue _taskQ = new TaskQueue();

	protected override IEnumerator initDialog()
	{
		Sys.assert(_scrollView != null, "ScrollView is none.");
		Sys.assert(_grid != null, "Grid is none.");
		Sys.assert(_avatarCategoryPrefab != null, "Avatar Category Prefab is none.");
		updateScrollObjList();
		yield break;
	}

	private void Update()
	{
		_taskQ.execute();
	}

	private void updateScrollObjList()
	{
		List<MasterClass> datas = SingletonBase<DataManager>.getInstance().masterAvatar.getFirstRankersSortedDispId();
		foreach (MasterClass data in datas)
		{
			GameObject go = UnityEngine.Object.Instantiate(_avatarCategoryPrefab) as GameObject;
			Sys.assert(go != null, "Cant create the avatarCategory.");
			AvatarCategory avatarCategory = go.GetComponent<AvatarCategory>();
			Sys.assert(avatarCategory != null, "AvatarCategory is not added.");
			TaskSystem.Tasks newTasks = new TaskSystem.Tasks();
			// init fills newTasks through ref, and the queued tasks run later from Update rather
			// than here.
			avatarCategory.init(ref newTasks, onClickProc, param.character, data.type);
			_taskQ.add(newTasks);
			avatarCategory.setClliderSize(new Vector3(_grid.cellWidth, _grid.cellHeight, 0f));
			go.transform.parent = _grid.transform;
			go.transform.localScale = Vector3.one;
		}
		// The grid is repositioned and the scroll view reset once, after every object is parented.
		_grid.Reposition();
		_scrollView.ResetPosition();
	}

	private void onReposition()
	{
		_scrollView.ResetPosition();
	}

	private bool onClickProc(uint typeId)
	{
		// The type id reaches the parameter callback as close's callback, and this method returns
		// close's result.
		return close(delegate
		{
			param.clickCallback(typeId);
		});
	}
}
