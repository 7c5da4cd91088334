using System;
using UnityEngine;

/// <summary>
/// A help page's image: the entry's content names the image (Images/Help/) and its size,
/// "name width=W height=H".
/// </summary>
public class HelpDialogImageCell : AbstractHelpDialogCell
{
	[SerializeField]
	private UITexture _texture = null;

	private IHandle _hdl = null;
	private bool _isLoaded = false;

	protected override UIWidget widget { get { return _texture; } }

	public override bool isLoaded { get { return _isLoaded; } }

	protected override void setData(MasterHelpItem.Item data, Action onFinished)
	{
		// String.Split always yields at least one element, so tags[0] is the image name. The width
		// and height tags are optional, and other tags are ignored. A tag value that is not a
		// whole number makes int.Parse throw.
		string[] tags = data.content.Split(MasterHelpItem.IMAGE_TAG_SEPARATOR);
		foreach (string tag in tags)
		{
			if (tag.StartsWith(MasterHelpItem.IMAGE_TAG_WIDTH)) _texture.width = int.Parse(tag.Substring(MasterHelpItem.IMAGE_TAG_WIDTH.Length));
			if (tag.StartsWith(MasterHelpItem.IMAGE_TAG_HEIGHT)) _texture.height = int.Parse(tag.Substring(MasterHelpItem.IMAGE_TAG_HEIGHT.Length));
		}
		// isLoaded stays false and onFinished is not called until this load callback runs.
		_hdl = SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<Texture>(PathDef.TYPE.HELP_IMAGES, tags[0], (Texture tex) =>
		{
			_texture.mainTexture = tex;
			_isLoaded = true;
			onFinished();
		});
	}

	private void OnDestroy()
	{
		// The handle is cleared after unloading, so a second OnDestroy does nothing.
		if (_hdl != null)
		{
			SingletonBaseWithGameObject<ResourceManager>.getInstance().unload(_hdl);
			_hdl = null;
		}
	}
}
