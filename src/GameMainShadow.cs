/*
 * Keeps a shadow under each followed object on the field. The first update starts loading the
 * shadow prefab. Once it has loaded, each update shows a shadow only while its object is active
 * and no higher than SHADOW_DISP_LIMIT_HEIGHT, and moves the shadow under the object. addShadow
 * needs the loaded prefab, and it returns an id that removeShadow uses. destroy deletes every
 * shadow and unloads the prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameMainShadow : IGameMainController
{
	private const float SHADOW_DISP_LIMIT_HEIGHT = 100.0f;

	private class FollowShadow
	{
		private GameObject _followObj;
		private GameObject _shadow;

		public FollowShadow(GameObject initFollowObj, GameObject initShadow)
		{
			_followObj = initFollowObj;
			_shadow = initShadow;
		}

		public GameObject followObj { get { return _followObj; } }
		public GameObject shadow { get { return _shadow; } }

		public void update()
		{
			if (_shadow == null || _followObj == null)
			{
				return;
			}

			if (_followObj.transform.position.y > SHADOW_DISP_LIMIT_HEIGHT)
			{
				_shadow.SetActive(false);
			}
			else
			{
				_shadow.SetActive(_followObj.activeSelf);
			}

			if (_shadow.activeSelf == false)
			{
				return;
			}

			// Only x and z follow the object. The shadow stays at y = 1 whatever the object's
			// height below the limit.
			_shadow.transform.position = new Vector3(_followObj.transform.position.x, 1.0f, _followObj.transform.position.z);
		}
	}

	private GameMainScene _scene;
	private IHandle _hdl;
	private uint _shadowId;
	private bool _isInit;
	private bool _isLoaded;
	private Dictionary<uint, FollowShadow> _shadows = new Dictionary<uint, FollowShadow>();

	public GameMainScene scene { get { return _scene; } }

	public void init(GameMainScene scene)
	{
		_scene = scene;
	}

	public void update()
	{
		if (_isInit == false)
		{
			_isInit = true;
			load();
		}

		if (_isLoaded == false)
		{
			return;
		}

		foreach (FollowShadow fs in _shadows.Values)
		{
			fs.update();
		}
	}

	public void destroy()
	{
		foreach (FollowShadow fs in _shadows.Values)
		{
			if (fs.shadow == null)
			{
				continue;
			}

			Object.Destroy(fs.shadow);
		}
		_shadows.Clear();

		ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		if (resMgr != null && _hdl != null)
		{
			resMgr.unload(_hdl);
			_hdl = null;
		}
	}

	public bool isFinishedLoading()
	{
		return _isLoaded;
	}

	public void onLoaded()
	{
	}

	public uint addShadow(GameObject parent, GameObject followObj, float scale)
	{
		// Ids count up from 0 and are not reused by this object, so removed ids leave gaps.
		uint result = _shadowId;
		++_shadowId;

		GameObject prefab = SingletonBaseWithGameObject<ResourceManager>.getInstance().getResource<GameObject>(_hdl);
		GameObject shadow = GameObject.Instantiate(prefab) as GameObject;
		shadow.transform.parent = parent.transform;
		shadow.transform.localPosition = Vector3.zero;
		// The shadow is tilted 90° about x, takes the given scale on x and y with z at 0, and
		// stays hidden until the next update shows it.
		shadow.transform.localEulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
		shadow.transform.localScale = new Vector3(scale, scale, 0.0f);
		shadow.SetLayerRecursively(GameDefine.LAYER_INGAME_FIELD);
		shadow.SetActive(false);

		_shadows.Add(result, new FollowShadow(followObj, shadow));

		return result;
	}

	public void removeShadow(uint id)
	{
		// An unknown id is ignored.
		if (_shadows.ContainsKey(id) == false)
		{
			return;
		}

		FollowShadow f = _shadows[id];
		if (f.shadow != null)
		{
			Object.Destroy(f.shadow);
		}
		_shadows.Remove(id);
	}

	private void load()
	{
		_hdl = SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<GameObject>(PathDef.TYPE.ETC_PACK, "p_circle_shadow", (go) =>
		{
			_isLoaded = true;
		});
	}
}
