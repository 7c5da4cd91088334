/// <summary>
/// Holds the tutorial image name to load and the index of the frame size set to use.
/// </summary>
public class ImageSimpleDispDialogParam : AbstractDialogParam, ISimpleDispDialogParam
{
	public ImageSimpleDispDialogParam(string imageName, uint dispSizeId)
	{
		_imageName = imageName;
		_dispSizeId = dispSizeId;
	}

	public string imageName
	{
		get { return _imageName; }
	}

	public uint dispSizeId
	{
		get { return _dispSizeId; }
	}

	string _imageName = string.Empty;
	uint _dispSizeId = 0;
}
