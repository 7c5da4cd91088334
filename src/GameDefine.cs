/// <summary>
/// Dungeon (GameMain) scene definitions: the render layers its field objects are put on. The
/// dungeon field and its points are drawn by the standard 3D camera, like the other dungeon models.
/// </summary>
public static class GameDefine
{
	public const int LAYER_INGAME_FIELD = (int)CameraManager.LAYER.FAR_3D;
	public const int LAYER_DUNGEON_POINT = (int)CameraManager.LAYER.FAR_3D;
}
