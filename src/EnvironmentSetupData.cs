/// <summary>
/// Environment setup definitions: the render layers models are put on.
/// </summary>
public static class EnvironmentSetupData
{
	public enum IMAGE_LAYER
	{
		CHARACTER = (int)CameraManager.LAYER.FAR_3D,
	}
}
