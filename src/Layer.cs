/// <summary>
/// Layer numbers that objects are put on (the cameras' layers).
/// </summary>
public static class Layer {
	// 3D描画(標準)
	public const int ALL_3D = (int)CameraManager.LAYER.FAR_3D;
	// チュートリアルで前面に出す3D
	public const int TUTORIAL = (int)CameraManager.LAYER.NEAR_3D;
}
