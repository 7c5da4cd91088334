/*
 * Wheel slice behaviour: setJewel rotates the slice's jewel to the given angle and fills in its
 * icon.
 */
using UnityEngine;

public class MonolithRouletteCircle : MonoBehaviour
{
	[SerializeField]
	private MonolithRouletteJewel _icon = null;

	public void setJewel(float angle, bool isNega, MasterDungeonRandomEvent randomEvent)
	{
		_icon.transform.SetEulerAnglesZ(angle);
		_icon.setIcon(randomEvent, isNega);
	}

	private void Start()
	{
		Sys.assert(_icon != null, "icon is null.");
	}
}
