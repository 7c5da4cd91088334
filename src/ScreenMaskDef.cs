/// <summary>
/// Screen mask definitions.
/// </summary>
public static class ScreenMaskDef {
	// マスクを表示するレイヤー
	public static class ID {
		public const int TUTORIAL = (int)Def.OverlayLayer.Game2D;
	}
}
