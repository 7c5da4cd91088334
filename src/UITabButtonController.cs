using UnityEngine;

/// <summary>
/// A row of tab buttons; each tab has an object that shows it as the selected one.
/// </summary>
public class UITabButtonController : MonoBehaviour {
	[SerializeField]
	private GameObject[] _selectedObjs = null;

	// 指定のタブを選択表示にする(コールバックは呼ばない)
	public void forceDisp(int index) {
		for (int i = 0; i < _selectedObjs.Length; ++i) {
			_selectedObjs[i].SetActive(i == index);
		}
	}
}
