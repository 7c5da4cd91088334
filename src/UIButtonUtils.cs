using UnityEngine;

/// <summary>
/// Helpers for NGUI buttons.
/// </summary>
public static class UIButtonUtils {
	// ボタンの全状態の色を設定(ホバーや押下で元の色に戻らないように)
	public static void setAllColor(UIButton button, Color color) {
		button.defaultColor = color;
		button.hover = color;
		button.pressed = color;
		button.disabledColor = color;
	}
}
