// Replaces NGUI's UIWidgetContainer: the base of the scripts that drive widgets (buttons, bars,
// grids, lists).
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}
