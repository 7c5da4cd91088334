/*
 * Wraps the icons shown in the icon info dialog into a linked list of that dialog's info objects
 * and marks the node of the icon the dialog should open on. There are three entry points: a list
 * of dungeon point icons with their character data, a single eliminator with its sub-mission and
 * sealed flag, or a list of real player cockpit icons. The dialog receives the scene, the current
 * node and the count, and the node's links give it the neighbouring icons.
 */
using System.Collections;
using System.Collections.Generic;

//-----------------------------------------
//　アイコン情報に使用するパラメーター
//-----------------------------------------
public class IconInfoDialogParam : AbstractDialogParam
{
	public IconInfoDialogParam(GameMainScene scene,
															IDungeonPointIconInfo current,
															IEnumerable icons, CharacterDungeonPoint data)
	{
		_scene = scene;
		_list = new LinkedList<global::IconInfoDialog.IIconInfo>();
		// Each icon keeps its order in the list; if the same reference appears more than once, the
		// last matching node becomes current.
		foreach (IDungeonPointIconInfo tmp in icons)
		{
			var info = new global::IconInfoDialog.DungeonPointIconInfo(tmp, data);
			LinkedListNode<global::IconInfoDialog.IIconInfo> node = _list.AddLast(info);
			// The interfaces define no operator, so this is a reference comparison; a copy equal
			// in value will not match.
			if (tmp == current)
			{
				_current = node;
			}
		}
		// Fails when current was not among icons, for example when icons is empty.
		Sys.assert(_current != null, "current is null.");
	}

	//--------------------------------------------------------
	public IconInfoDialogParam(GameMainScene scene,
															Eliminator eliminator, SubMission subMission, bool isSealed)
	{
		_scene = scene;
		_list = new LinkedList<global::IconInfoDialog.IIconInfo>();
		{
			var info = new global::IconInfoDialog.EliminatorIconInfo(eliminator, subMission, isSealed);
			// The list holds only this one entry, so the current node has no neighbours and count
			// is 1.
			_current = _list.AddLast(info);
		}
		Sys.assert(_current != null, "current is null.");
	}

	public IconInfoDialogParam(GameMainScene scene,
															CockpitIconRealPlayer.IIconInfo current,
															IEnumerable icons)
	{
		_scene = scene;
		_list = new LinkedList<global::IconInfoDialog.IIconInfo>();
		foreach (CockpitIconRealPlayer.IIconInfo tmp in icons)
		{
			var info = new global::IconInfoDialog.RealPlayerIconInfo(tmp);
			LinkedListNode<global::IconInfoDialog.IIconInfo> node = _list.AddLast(info);
			// Same reference matching as the dungeon point constructor: the last duplicate wins.
			if (tmp == current)
			{
				_current = node;
			}
		}
		Sys.assert(_current != null, "current is null.");
	}

	//-----------------------------------------
	public GameMainScene scene
	{
		get { return _scene; }
	}

	/// <summary>
	/// The caller moves between icons through this node's Next and Previous.
	/// </summary>
	public LinkedListNode<global::IconInfoDialog.IIconInfo> current
	{
		get { return _current; }
	}

	public int count
	{
		get { return _list.Count; }
	}

	GameMainScene _scene;
	LinkedList<global::IconInfoDialog.IIconInfo> _list;
	LinkedListNode<global::IconInfoDialog.IIconInfo> _current;
}
