/*
 * Dialog that creates a TreasureWindow under a parent in Awake and, when initialised, hands it the
 * treasure from its param.
 */
using System.Collections;
using UnityEngine;

public class TreasureInfoDialog : AbstractDialog<TreasureInfoDialogParam>
{
	[SerializeField]
	private Transform		_treasureWindowParent;
	[SerializeField]
	private TreasureWindow	_treasureWindowPrefab;
	
	private TreasureWindow	_treasureWindow;
	
	private void Awake()
	{
		Sys.assert(_treasureWindowParent != null,	"treasureWindowParent is null.");
		Sys.assert(_treasureWindowPrefab != null, "treasureWindowPrefab is null.");
		
		GameObject instance = GameObject.Instantiate(_treasureWindowPrefab.gameObject) as GameObject;
		// Passing false keeps the prefab's local transform under the new parent instead of its
		// world position.
		instance.transform.SetParent(_treasureWindowParent, false);
		_treasureWindow = instance.GetComponent<TreasureWindow>();
		Sys.assert(_treasureWindow != null, "treasureWindow is null.");
	}
	
	protected override IEnumerator initDialog()
	{
		// Relies on Awake having already created the window.
		Sys.assert(_treasureWindow != null,	"treasureWindow is null.");
		_treasureWindow.set(param.treasure);
		yield break;
	}
}
