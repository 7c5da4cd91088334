/*
 * Caches icon textures by key: a hit hands back the stored texture at once, and a miss asks
 * AvatarIconManager to create one and stores the result when it arrives.
 */
using UnityEngine;

using System.Collections;

public class AvatarIconPool
{
	private Hashtable	_icons	= new Hashtable();

	public void init()
	{
	}
	
	public void clear()
	{
		_icons.Clear();
		AvatarIconManager avatarIconMgr = SingletonBaseWithGameObject<AvatarIconManager>.getInstance();
		if (null != avatarIconMgr)
		{
			avatarIconMgr.clearQueue();
		}
	}

	public void create(string key, AbstractCharacter.Avatar avatarInfo, System.Action<Texture> onFinished, CharacterModel.RESOURCE[] res = null, string motion = null)
	{
		if (_icons.ContainsKey(key))
		{
			Texture tex = _icons[key] as Texture;
			if (null != onFinished)
			{
				onFinished(tex);
			}
			return;
		}
		
		SingletonBaseWithGameObject<AvatarIconManager>.getInstance().create(avatarInfo, (Texture tex) =>
		{
			cacheIcon(key, tex);
			if (null != onFinished)
			{
				onFinished(tex);
			}
		}, res, motion);
	}
	
	private void cacheIcon(string key, Texture tex)
	{
		if (null == this || null == key || null == tex)
		{
			return;
		}
		// A null texture is not stored, so the next create for that key asks the manager again.
		_icons[key] = tex;
	}
}
