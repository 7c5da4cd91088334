/// <summary>
/// Shared definitions.
/// </summary>
public static class Def {
	// オーバーレイを表示するレイヤー(カメラのレイヤー)
	public enum OverlayLayer {
		Game2D = (int)CameraManager.LAYER.OVERLAY,				// ゲーム用
		Near2D = (int)CameraManager.LAYER.OVERLAY_NEAR_2D,		// ゲーム用(最前面)
		System2D = (int)CameraManager.LAYER.SYSTEM,				// システム用
	}
}
