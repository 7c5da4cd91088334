// Replaces NGUI's UIDragScrollView: names the scroll view that a drag on this object scrolls.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
