/*
 * Builds and manages a character from separately loaded resources: the avatar, two guns, an
 * animator controller and a shadow, each tracked by its own Res that holds asset handles and the
 * instantiated root. Each RESOURCE value indexes both _resources and RESOURCE_FUNCS, whose entries
 * supply the load, instantiate, destroy and unload steps for that slot. Instantiating reads the
 * assets that loading fetched, so a resource's load must finish before its instantiate, and
 * destroy comes before unload. The avatar step assembles a body with accessories, face, hair and
 * head costume, attaching each part to a joint and tinting it through color map offsets. An eye
 * blink state machine swaps open and closed eye textures, and alpha mode swaps renderer materials
 * for transparent shader copies.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class CharacterModel : AbstractCharacterModel
{
	/// <summary>
	/// Texture path loaded into the avatar's COLOR_MAP slot; the same texture serves the skin, eye
	/// and hair tints.
	/// </summary>
	public const string COLOR_MAP_TEX_PATH = "color_map";

	/// <summary>
	/// カラーマップ画像の縦ピクセル数(固定).
	/// </summary>
	public const int COLOR_MAP_HEIGHT = 256;

	/// <summary>
	/// Blink timing in seconds: eyes stay open at least 1.5 s and stay shut 0.12 s. After the open
	/// time, each FSM tick closes them with chance 0.01. The two LIMIT values are thresholds on the
	/// animation event value read in updateEyeBlink.
	/// </summary>
	const float BLINK_EYE_OPEN_TIME = 1.5f;
	const float BLINK_EYE_CLOSE_RATE = 0.01f;
	const float BLINK_EYE_CLOSE_TIME = 0.12f;
	const float BLINK_EYE_ANIM_CLOSE_LIMIT = 1.5f;
	const float BLINK_EYE_ANIM_OPEN_LIMIT = 0.5f;

	/// <summary>
	/// Name of the intermediate child created under an attach point; parts are parented to it
	/// rather than to the bone itself.
	/// </summary>
	const string ATTACH_JOINT_NAME = "TransJoint";

	const string PLAYER_NAME_PREFIX = "Player_";
	const string GRAD_MAP_INCLUDED_KEY = "GradMaped";
	const string HEAD_OBJ_NAME = "head";
	const string EYE_OBJ_NAME = "eye";
	const string MOUTH_OBJ_NAME = "mouth";
	const string BODY_SKIN_OBJ_NAME = "skin";
	const string MAIN_TEX_PROPERTY = "_MainTex";
	const string GRAD_TEX_PROPERTY = "_GradTex";
	const string MAPED_TEX_PROPERTY = "_MapedTex";
	const string MAPED_OFFSET_R_PROPERTY = "_MapedOffsetR";
	const string MAPED_OFFSET_B_PROPERTY = "_MapedOffsetB";
	const string AVATAR_ICON_CAM_TARGET = "Head";

	public enum AVATAR_COLOR_MAP { SKIN, EYE, HAIR }
	/// <summary>
	/// Closed eye texture path per gender. A gender missing from the table yields null, which
	/// Res.load treats as nothing to load.
	/// </summary>
	static readonly Hashtable CLESE_EYE_TEX_PATH = new Hashtable()
	{
		{ AbstractMasterAvatar.GENDER.MALE	,	"p_tex_eye_male_close_00"	},
		{ AbstractMasterAvatar.GENDER.FEMALE,	"p_tex_eye_female_close_00"	}
	};
	public const string DEFAULT_ANIM_NAME = "p_anim";
	public const string DEFAULT_GUN_NAME = "w_gun_01";
	public const string DEFAULT_SHADOW_NAME = "p_circle_shadow";
	/// <summary>
	/// Local rotation applied once when a TransJoint is created, so every part attached under that
	/// joint shares it.
	/// </summary>
	private static readonly Vector3 ATTACH_ROT_OFFSET = new Vector3(0, 180, 270);
	/// <summary>
	/// Order matters: each value's integer is the index into _resources and RESOURCE_FUNCS, and the
	/// constructor asserts both have one entry per value.
	/// </summary>
	public enum RESOURCE
	{
		AVATAR,
		L_GUN,
		R_GUN,
		ANIM,
		SHADOW,
	}
	/// <summary>
	/// One entry per RESOURCE, in enum order. L_GUN and R_GUN share the same functions but each has
	/// its own Res, so they load and instantiate independently.
	/// </summary>
	private readonly ResourceFuncs[] RESOURCE_FUNCS;
	/// <summary>
	/// Handle keys inside a single-asset Res. They can all be 0 because each resource slot has its
	/// own Res and handle table.
	/// </summary>
	const int ANIM_KEY = 0;
	const int GUN_KEY = 0;
	const int SHADOW_KEY = 0;
	/// <summary>
	/// Blink state machine. RANDOM_OPEN and RANDOM_CLOSE alternate on timers, while OPEN and CLOSE
	/// have no exec step and hold until updateEyeBlink moves them.
	/// </summary>
	FSMSystem _eyeBlinkFsm = new FSMSystem();
	float _eyeBlinkTimer = 0;
	enum BLINK_EYE_STATE { RANDOM_OPEN, RANDOM_CLOSE, OPEN, CLOSE }
	/// <summary>
	/// Set once in the constructor and read by the avatar load, instantiate and eye methods.
	/// </summary>
	AbstractCharacter.Avatar _avatarInfo = null;
	Res[] _resources = null;
	GameObject _avatar = null;
	Animator _anim = null;
	public GameObject avatar { get { return _avatar; } }
	public Animator anim { get { return _anim; } }
	AnimEventReceiver _animReceiver = null;
	public AnimEventReceiver animReceiver { get { return _animReceiver; } }
	/// <summary>
	/// Face instance kept so the blink methods can retexture its eye; it stays null when the face
	/// is hidden or missing, which turns blinking into a no-op.
	/// </summary>
	GameObject _head = null;
	string _charaName = string.Empty;
	/// <summary>
	/// Slots whose renderers startAlphaMode converts; it must be set through setAlphaModeResource
	/// first.
	/// </summary>
	RESOURCE[] _alphaModeResources = null;
	AdditionalResourceInfo _addResInfo = null;
	
	UnityEngine.Color _effectColor = UnityEngine.Color.white;
	public Color effectColor { set { _effectColor = value; } }
	/// <summary>
	/// Search target under the instantiated avatar; reading it before instantiation throws because
	/// avatar is null.
	/// </summary>
	protected override Transform target { get { return avatar.transform.FindRecursively(AVATAR_ICON_CAM_TARGET); } }

	public CharacterModel(string charaName, AbstractCharacter.Avatar avatarInfo, AdditionalResourceInfo addResInfo = null)
	{
		_charaName = charaName;
		// Both random and forced states share entry handlers, so entering any open or closed state
		// retextures the eye and restarts the timer.
		_eyeBlinkFsm.init<BLINK_EYE_STATE>(
			new Dictionary<BLINK_EYE_STATE, FSMState>()
			{
				{ BLINK_EYE_STATE.RANDOM_OPEN,	new FSMState(entryBlinkEyeOpen,		execBlinkEyeRandomOpen, null)	},
				{ BLINK_EYE_STATE.RANDOM_CLOSE,	new FSMState(entryBlinkEyeClose,	execBlinkEyeRandomClose, null)	},
				{ BLINK_EYE_STATE.OPEN,			new FSMState(entryBlinkEyeOpen,		null, null)	},
				{ BLINK_EYE_STATE.CLOSE,		new FSMState(entryBlinkEyeClose,	null, null)	}
			});
		System.Action<Res> unloadFuncDefault = (r) => r.unload();
		RESOURCE_FUNCS = new ResourceFuncs[]
		{
			new ResourceFuncs(loadAvatar,			instantiateAvatar,			destroyAvatar, unloadFuncDefault),
			new ResourceFuncs(loadGun,				instantiateGun,				destroyGun, unloadFuncDefault),
			new ResourceFuncs(loadGun,				instantiateGun,				destroyGun, unloadFuncDefault),
			new ResourceFuncs(loadAnim,				instantiateAnim,			destroyAnim, unloadFuncDefault),
			new ResourceFuncs(loadShadow,			instantiateShadow,			destroyShadow, unloadFuncDefault),
		};
		// Guards the index mapping between RESOURCE values and the function table; adding a
		// RESOURCE value without a matching entry trips this.
		Sys.assert(RESOURCE_FUNCS.Length == EnumExtension.Length<RESOURCE>(),
			"RESOURCE_FUNCS.Length is invalid.");
		Sys.assert(avatarInfo != null, "character model avatar is null.");
		_avatarInfo = avatarInfo;
		// Without explicit names, the anim, gun and shadow slots load the default assets.
		_addResInfo = (addResInfo != null)
			? addResInfo
			: new AdditionalResourceInfo(
				DEFAULT_ANIM_NAME,
				DEFAULT_GUN_NAME,
				DEFAULT_SHADOW_NAME);
		int numResource = EnumExtension.Length<RESOURCE>();
		_resources = new Res[numResource];
		// One empty Res per slot so every later index lookup finds an object, even for slots never
		// loaded.
		for(int i = 0; i < numResource; ++i)
			_resources[i] = new Res();
	}

	/// <summary>
	/// Attach by master data; a null master leaves the part unparented.
	/// </summary>
	static void attachPart(GameObject body, GameObject part, AbstractMasterAvatar a)
	{
		if(a == null)	return;
		attachPart(body, part, a.attachObjName);
	}
	/// <summary>
	/// Parents the part under a TransJoint below the named descendant of body, falling back to
	/// body's own transform when the name is not found. An existing joint is reused, so several
	/// parts on one bone share it. SetParent with false keeps the part's local values, putting it
	/// at the joint's origin and orientation.
	/// </summary>
	static void attachPart(GameObject body, GameObject part, string attachObjName)
	{
		if(body == null || part == null)	return;

		Transform parent = body.transform;
		Transform find = parent.FindRecursively(attachObjName);
		if(find != null)
			parent = find;

		Transform joint = parent.Find(ATTACH_JOINT_NAME);
		if(joint == null)
		{
			GameObject jointObj = new GameObject(ATTACH_JOINT_NAME);
			joint = jointObj.transform;
			joint.SetParent(parent, false);
			joint.Rotate(ATTACH_ROT_OFFSET, Space.Self);
		}
		part.transform.SetParent(joint, false);
	}
	/// <summary>
	/// Applies the gender specific offset from master data; a null master or offset changes
	/// nothing.
	/// </summary>
	static void setOffset(GameObject part, AbstractMasterAvatar a, AbstractMasterAvatar.GENDER gender)
	{
		if(a == null)	return;
		setOffset(part, a.getOffset(gender));
	}
	/// <summary>
	/// Scale multiplies per axis, rotation is added in local space, and pos is treated as a
	/// world-space displacement converted into the parent's local frame, so the parent's rotation
	/// and scale do not distort it.
	/// </summary>
	static void setOffset(GameObject part, AbstractMasterAvatar.Offset offset)
	{
		if(part == null || offset == null)	return;

		Vector3 scl = offset.scl;
		Vector3 rot = offset.rot;
		Vector3 pos = offset.pos;
		Transform trans = part.transform;
		trans.localScale = Vector3.Scale(trans.localScale, scl);
		trans.Rotate(rot, Space.Self);
		Transform parent = trans.parent;
		// MultiplyVector ignores translation, so only the parent's rotation and scale affect the
		// converted offset.
		trans.localPosition += parent == null
			? pos
			: parent.worldToLocalMatrix.MultiplyVector(pos);
	}
	
	/// <summary>
	/// Turns on one blend shape at full weight and zeroes the rest; idx -1 zeroes all. With three
	/// shapes and idx 1 the weights become 0, 100, 0. An idx below -1 or at or past the shape count
	/// leaves the weights untouched.
	/// </summary>
	static void setShape(GameObject part, int idx)
	{
		if(part == null)	return;
		SkinnedMeshRenderer smr = part.GetComponent<SkinnedMeshRenderer>();
		if(smr == null)	return;
		int num = smr.sharedMesh.blendShapeCount;
		if(idx < -1 || num <= idx)	return;
		for(int i = 0; i < num; ++i)
			smr.SetBlendShapeWeight(i, ((i == idx) ? 100 : 0));
	}

	/// <summary>
	/// Points every GradMaped material on the part at the color map and sets two row offsets, one
	/// for the R channel and one for the B channel. Color map rows come in groups of one per
	/// AVATAR_COLOR_MAP type, numbered from row 1; color number 0 means offset 0.
	/// </summary>
	static void setColorMap(
		GameObject part, Texture colorMapPref,
		AVATAR_COLOR_MAP typeR, uint noR,
		AVATAR_COLOR_MAP typeB, uint noB)
	{
		if(part == null || colorMapPref == null)	return;
		Renderer rend = part.renderer;
		if(rend == null)	return;
		// Renderer.materials gives per-renderer material instances, so the changes affect this
		// part only.
		Material[] mats = rend.materials;
		foreach(Material m in mats)
		{
			if(m == null)	continue;
			Shader sh = m.shader;
			if(sh == null || !sh.name.Contains("GradMaped"))	continue;
			m.SetTexture("_MapedTex", colorMapPref);

			// Example: with 3 types, HAIR (2) and color number 2 give ((2 - 1) * 3 + 2 + 1) / 256
			// = 6 / 256 = 0.0234375. The cast to float keeps the division fractional, and the zero
			// check stops noR - 1 from wrapping around the unsigned range.
			int bn = EnumExtension.Length<AVATAR_COLOR_MAP>();
			float rOffset = (noR == 0)
				? 0
				: ((float)(noR - 1) * bn + (int)typeR + 1) / COLOR_MAP_HEIGHT;
			float bOffset = (noB == 0)
				? 0
				: ((float)(noB - 1) * bn + (int)typeB + 1) / COLOR_MAP_HEIGHT;
			m.SetFloat("_MapedOffsetR", rOffset);
			m.SetFloat("_MapedOffsetB", bOffset);
		}
	}
	/// <summary>
	/// Single-channel form: the B offset is forced to 0 by passing color number 0.
	/// </summary>
	static void setColorMap(
		GameObject part, Texture colorMapPref,
		AVATAR_COLOR_MAP typeR, uint noR)
	{
		setColorMap(part, colorMapPref, typeR, noR, typeR, 0);
	}

	/// <summary>
	/// Tints the named descendant with the skin row; a missing descendant or texture changes
	/// nothing.
	/// </summary>
	static void setSkin(GameObject parent, string objName, Texture skinColorMap, uint skinColorNo)
	{
		if(parent == null || string.IsNullOrEmpty(objName) || skinColorMap == null)	return;
		Transform trans = parent.transform.FindRecursively(objName);
		if(trans == null)	return;
		setColorMap(trans.gameObject, skinColorMap, AVATAR_COLOR_MAP.SKIN, skinColorNo);
	}
	/// <summary>
	/// Sets the eye texture on the eye child's first material, then tints with the eye color on R
	/// and the skin color on B. Both blink handlers call this, so opening and closing only swap
	/// eyeTexPref.
	/// </summary>
	static void setEye(GameObject headObj, Texture eyeTexPref, Texture eyeColorMap, uint eyeColorNo, uint skinColorNo)
	{
		if(headObj == null || eyeTexPref == null || eyeColorMap == null)	return;
		Transform trans = headObj.transform.FindRecursively("eye");
		if(trans == null)	return;
		Renderer rend = trans.gameObject.renderer;
		if(rend == null)	return;
		rend.material.SetTexture("_GradTex", eyeTexPref);
		setColorMap(trans.gameObject, eyeColorMap, AVATAR_COLOR_MAP.EYE, eyeColorNo, AVATAR_COLOR_MAP.SKIN, skinColorNo);
	}
	/// <summary>
	/// Sets the mouth child's main texture; no color map is involved.
	/// </summary>
	static void setMouth(GameObject headObj, Texture mouthTexPref)
	{
		if(headObj == null || mouthTexPref == null)	return;
		Transform trans = headObj.transform.FindRecursively("mouth");
		if(trans == null)	return;
		Renderer rend = trans.gameObject.renderer;
		if(rend == null)	return;
		rend.material.SetTexture("_MainTex", mouthTexPref);
	}

	/// <summary>
	/// Handle keys inside the avatar's Res. ACCE must stay last, because accessories take keys
	/// ACCE, ACCE + 1 and so on, and any value after it would collide with those keys.
	/// </summary>
	private enum AVATAR_RESOURCE
	{
		COMMON,
		CLASS_TEX,
		CLASS_MAT,
		COS_BODY,
		COS_HEAD,
		FACE,
		HAIR,
		EYE_TEX,
		MOUTH_TEX,
		COLOR_MAP,
		CLOSE_EYE_TEX,
		ACCE,
	}
	/// <summary>
	/// Queues each requested slot's load function and hands the list to MultipleAction with
	/// onLoaded. The slot index is copied into a local per iteration so each lambda keeps its own
	/// slot.
	/// </summary>
	public void load(RESOURCE[] resources, System.Action onLoaded = null)
	{
		List<System.Action<System.Action>> loadActs = new List<System.Action<System.Action>>();
		foreach(RESOURCE resType in resources)
		{
			int intRes = (int)resType;
			Res r = _resources[intRes];
			loadActs.Add((onLoadedOne) =>
			{
				RESOURCE_FUNCS[intRes].loadFunc(r, onLoadedOne);
			});
		}
		MultipleAction act = new MultipleAction();
		act.execute(loadActs, onLoaded);
	}
	/// <summary>
	/// Runs the unload functions from the end of the list back, the reverse of load order. Each
	/// unload releases all handles of that slot's Res.
	/// </summary>
	public void unload(RESOURCE[] resources)
	{
		int numResource = resources.Length;
		for(int i = numResource - 1; 0 <= i; --i)
		{
			RESOURCE resType = resources[i];
			Sys.assert(System.Enum.IsDefined(typeof(RESOURCE), resType), "unknown res. " + resType);
			int intRes = (int)resType;
			Res r = _resources[intRes];
			RESOURCE_FUNCS[intRes].unloadFunc(r);
		}
	}

	/// <summary>
	/// Creates instances in list order and skips slots that already have a root, so calling it
	/// twice does not duplicate objects.
	/// </summary>
	public void instantiate(RESOURCE[] resources)
	{
		int numResource = resources.Length;
		for(int i = 0; i < numResource; ++i)
		{
			RESOURCE resType = resources[i];
			Sys.assert(System.Enum.IsDefined(typeof(RESOURCE), resType), "unknown res. " + resType);
			int intRes = (int)resType;
			Res r = _resources[intRes];
			if(r.root == null)
				RESOURCE_FUNCS[intRes].instFunc(r);
		}
	}
	/// <summary>
	/// Destroys every slot, walking the full RESOURCE list in reverse.
	/// </summary>
	public override void destroy()
	{
		destroy(EnumExtension.Values<RESOURCE>());
	}
	/// <summary>
	/// Walks the list backwards and skips slots with no root, so destroying twice or before
	/// instantiation is harmless.
	/// </summary>
	public void destroy(RESOURCE[] resources)
	{
		int numResource = resources.Length;
		for(int i = numResource - 1; 0 <= i; --i)
		{
			RESOURCE resType = resources[i];
			Sys.assert(System.Enum.IsDefined(typeof(RESOURCE), resType), "unknown res. " + resType);
			int intRes = (int)resType;
			Res r = _resources[intRes];
			if(r.root != null)
				RESOURCE_FUNCS[intRes].destroyFunc(r);
		}
	}

	/// <summary>
	/// The instantiated root of the slot: a GameObject for avatar, guns and shadow, the controller
	/// asset for ANIM, or null before instantiation.
	/// </summary>
	public Object getInstance(RESOURCE res)
	{
		return _resources[(int)res].root;
	}

	public void setAlphaModeResource(RESOURCE[] resources)
	{
		_alphaModeResources = resources;
	}

	/// <summary>
	/// Ends any earlier alpha mode first, then for every renderer under each chosen slot stores the
	/// current materials in a cache and swaps in copies. Copies whose shader appears in
	/// ALPHA_MODE_SHADERS get the mapped transparent shader; the others keep their shader. Slots
	/// whose root is not a GameObject, such as ANIM, are skipped.
	/// </summary>
	public override void startAlphaMode()
	{
		Sys.assert(_alphaModeResources != null, "resources is null.");
		if(_aModeCaches != null)
			endAlphaMode();

		List<AbstractAlphaModel.AlphaModeCache> caches = new List<AbstractAlphaModel.AlphaModeCache>();
		int numRes = _alphaModeResources.Length;
		for(int i = 0; i < numRes; ++i)
		{
			RESOURCE resType = _alphaModeResources[i];
			Sys.assert(System.Enum.IsDefined(typeof(RESOURCE), resType), "unknown resType. " + resType);
			Res res = _resources[(int)resType];
			if(!(res.root is GameObject))	continue;

			GameObject go = res.root as GameObject;
			foreach(Renderer rend in go.GetComponentsInChildren<Renderer>())
			{
				Material[] mats = rend.materials;
				caches.Add(new AbstractAlphaModel.AlphaModeCache(rend, mats));
				Material[] replacedMats = new Material[mats.Length];
				for(int matIndex = 0; matIndex < mats.Length; ++matIndex)
				{
					// Copy rather than edit so the cached materials stay unchanged for restoring.
					Material replaced = new Material(mats[matIndex]);
					string shaderName = replaced.shader.name;
					if(ALPHA_MODE_SHADERS.ContainsKey(shaderName))
					{
						Shader alphaShader;
						SingletonBaseWithGameObject<ResourceManager>.getInstance().tryGetResource<Shader>(PathDef.PACK_TYPE.SHADER, ALPHA_MODE_SHADERS[shaderName] as string, out alphaShader);
						replaced.shader = alphaShader;
					}
					replacedMats[matIndex] = replaced;
				}
				rend.materials = replacedMats;
			}
		}
		_aModeCaches = caches.ToArray();
	}
	/// <summary>
	/// Maps opaque and transparent character shader names to their event transparent variants;
	/// plain and GradMaped shaders map to separate targets so the color map inputs are kept.
	/// </summary>
	static readonly Hashtable ALPHA_MODE_SHADERS = new Hashtable()
	{
        { "OMEGA/UnlitVertexColor",                                     "Shaders/OMEGA/UnlitTransparentVertexColorEvent" },
        { "OMEGA/UnlitTransparentVertexColorChara4",                    "Shaders/OMEGA/UnlitTransparentVertexColorEvent" },
        { "OMEGA/UnlitTransparentVertexColorChara5",                    "Shaders/OMEGA/UnlitTransparentVertexColorEvent" },
        { "OMEGA/UnlitTransparentVertexColorChara6",                    "Shaders/OMEGA/UnlitTransparentVertexColorEvent" },
        { "OMEGA/UnlitVertexColorGradMaped",                            "Shaders/OMEGA/UnlitTransparentVertexColorGradMapedCharaEvent" },
        { "OMEGA/UnlitTransparentVertexColorGradMapedChara4",           "Shaders/OMEGA/UnlitTransparentVertexColorGradMapedCharaEvent" },
        { "OMEGA/UnlitTransparentVertexColorGradMapedChara5",           "Shaders/OMEGA/UnlitTransparentVertexColorGradMapedCharaEvent" },
        { "OMEGA/UnlitTransparentVertexColorGradMapedChara6",           "Shaders/OMEGA/UnlitTransparentVertexColorGradMapedCharaEvent" }
	};

	/// <summary>
	/// Moves the whole root to the given transform and fires the named animator trigger. It relies
	/// on _anim, which instantiateAvatar sets.
	/// </summary>
	public void setPos(DungeonPointModel.IPlayerPos pos)
	{
		if(pos == null || _root == null)	return;
		
		Transform t = _root.transform;
		Transform posTrans = pos.trans;
		t.position = posTrans.position;
		t.rotation = posTrans.rotation;
		_anim.SetTrigger(pos.anim);
	}

	/// <summary>
	/// Call once per frame. An animation event value above 1.5 forces CLOSE, above 0.5 forces OPEN,
	/// and at or below 0.5 returns a forced state to RANDOM_OPEN while leaving random states to
	/// their timers. Example: 1.0 gives OPEN, 2.0 gives CLOSE.
	/// </summary>
	public void updateEyeBlink()
	{
		if(_animReceiver != null)
		{
			float shareValue = _animReceiver.shareValue0;
			if(BLINK_EYE_ANIM_CLOSE_LIMIT < shareValue)
				_eyeBlinkFsm.setState(BLINK_EYE_STATE.CLOSE);
			else if(BLINK_EYE_ANIM_OPEN_LIMIT < shareValue)
				_eyeBlinkFsm.setState(BLINK_EYE_STATE.OPEN);
			else
			{
				BLINK_EYE_STATE curState = _eyeBlinkFsm.getCurState<BLINK_EYE_STATE>();
				if(curState == BLINK_EYE_STATE.OPEN || curState == BLINK_EYE_STATE.CLOSE)
					_eyeBlinkFsm.setState(BLINK_EYE_STATE.RANDOM_OPEN);
			}
		}
		_eyeBlinkFsm.execute();
	}

	/// <summary>
	/// Clears the event value so the next update does not force a state, and restarts random
	/// blinking with open eyes.
	/// </summary>
	public void resetEyeBlink()
	{
		if(_animReceiver == null)	return;
		_animReceiver.shareValue0 = 0.0f;
		_eyeBlinkFsm.setState<BLINK_EYE_STATE>(BLINK_EYE_STATE.RANDOM_OPEN);
	}

	/// <summary>
	/// Passes a method rather than a value, so later effectColor changes are seen by the receiver
	/// without calling this again.
	/// </summary>
	public void initSetColorDelegate()
	{
		if(_animReceiver == null)	return;
		_animReceiver.setColorDelegate(getEffectAttributeColor);
	}
	private UnityEngine.Color getEffectAttributeColor()
	{
		return _effectColor;
	}

	/// <summary>
	/// Loads the avatar's assets into one Res under AVATAR_RESOURCE keys. The three pack loads go
	/// through QueueAction, and only its completion callback starts the costume, accessory, face,
	/// hair, eye, mouth, color map and closed eye loads through MultipleAction, which calls
	/// onLoaded at the end. Parts with no master or empty path add no action.
	/// </summary>
	void loadAvatar(Res r, System.Action onLoaded)
	{
		AbstractCharacter.Avatar avatar = _avatarInfo;
		MasterClass c = avatar.classInfo;
		if(avatar == null || c == null)			return;

		string closeEyeTexPath = CLESE_EYE_TEX_PATH[avatar.gender] as string;
		List<System.Action<System.Action>> commonActs = new List<System.Action<System.Action>>();
		commonActs.Add((onLoadedOne) => r.load<Material>((int)AVATAR_RESOURCE.COMMON, PathDef.PACK_TYPE.COMMON_MATERIAL, string.Empty, onLoadedOne));
		string postfix = c.getPackPostfix(avatar.gender);
		commonActs.Add((onLoadedOne) => r.load<Texture2D>((int)AVATAR_RESOURCE.CLASS_TEX, PathDef.PACK_TYPE.TEXTURE, postfix, onLoadedOne));
		commonActs.Add((onLoadedOne) => r.load<Material>((int)AVATAR_RESOURCE.CLASS_MAT, PathDef.PACK_TYPE.MATERIAL, postfix, onLoadedOne));


		string subPath = c.getSubPath(avatar.gender);
		List<System.Action<System.Action>> loadActs = new List<System.Action<System.Action>>();
		addLoadCos(loadActs, r, AVATAR_RESOURCE.COS_BODY, avatar.gender, avatar.body, c);
		addLoadCos(loadActs, r, AVATAR_RESOURCE.COS_HEAD, avatar.gender, avatar.hat, c);
		// Shared counter captured by every accessory lambda; it is read and incremented when each
		// action runs, not when it is added.
		int hdlOffset = 0;
		avatar.accessories.ForEach((acc) =>
		{
			if(acc == null)	return;
			string resPath = acc.getResPath(avatar.gender);
			if(string.IsNullOrEmpty(resPath))	return;
			loadActs.Add((onLoadedOne) =>
			{
				string path = MasterClass.getFbxPath(subPath, resPath);
				r.load<GameObject>((int)AVATAR_RESOURCE.ACCE + hdlOffset++, PathDef.TYPE.MODEL, path, onLoadedOne);
			});
		});
		addLoadAct<GameObject>(loadActs, PathDef.TYPE.FACE, r, AVATAR_RESOURCE.FACE, avatar.gender, avatar.face);
		addLoadAct<GameObject>(loadActs, PathDef.TYPE.HAIR, r, AVATAR_RESOURCE.HAIR, avatar.gender, avatar.hair);
		addLoadAct<Texture>(loadActs, PathDef.TYPE.EYE, r, AVATAR_RESOURCE.EYE_TEX, avatar.gender, avatar.eye);
		addLoadAct<Texture>(loadActs, PathDef.TYPE.MOUTH, r, AVATAR_RESOURCE.MOUTH_TEX, avatar.gender, avatar.mouth);
		addLoadAct<Texture>(loadActs, PathDef.TYPE.TEXTURE, r, AVATAR_RESOURCE.COLOR_MAP, COLOR_MAP_TEX_PATH);
		addLoadAct<Texture>(loadActs, PathDef.TYPE.TEXTURE, r, AVATAR_RESOURCE.CLOSE_EYE_TEX, closeEyeTexPath);

		// Pack loads come first; the other loads start only inside this completion callback.
		QueueAction queue = new QueueAction();
		queue.execute(commonActs, () =>
		{
			MultipleAction multi = new MultipleAction();
			multi.execute(loadActs, onLoaded);
		});
	}
	void addLoadCos(List<System.Action<System.Action>> acts, Res r, AVATAR_RESOURCE res, AbstractMasterAvatar.GENDER g, AbstractMasterAvatar ma, MasterClass c)
	{
		if(ma == null) return;
		string resPath = ma.getResPath(g);
		if(string.IsNullOrEmpty(resPath)) return;
		string path = MasterClass.getFbxPath(c.getSubPath(g), resPath);
		addLoadAct<GameObject>(acts, PathDef.TYPE.MODEL, r, res, path);
	}
	void addLoadAct<T>(List<System.Action<System.Action>> acts, PathDef.TYPE modelType, Res r, AVATAR_RESOURCE res, AbstractMasterAvatar.GENDER g, AbstractMasterAvatar ma) where T : UnityEngine.Object
	{
		if(ma == null) return;
		string resPath = ma.getResPath(g);
		if(string.IsNullOrEmpty(resPath)) return;
		addLoadAct<T>(acts, modelType, r, res, resPath);
	}
	void addLoadAct<T>(List<System.Action<System.Action>> acts, PathDef.TYPE modelType, Res r, AVATAR_RESOURCE res, string resPath) where T : UnityEngine.Object
	{
		acts.Add((onLoadedOne) =>
			r.load<T>((int)res, modelType, resPath, onLoadedOne));
	}

	/// <summary>
	/// The controller name comes from _addResInfo, so it is the default unless the constructor was
	/// given other names.
	/// </summary>
	void loadAnim(Res r, System.Action onLoaded)
	{
		r.load<RuntimeAnimatorController>(ANIM_KEY, PathDef.TYPE.ANIME_CONTROLLER, _addResInfo.animName, onLoaded);
	}
	void loadGun(Res r, System.Action onLoaded = null)
	{
		r.load<GameObject>(GUN_KEY, PathDef.TYPE.WEAPON, _addResInfo.gunName, onLoaded);
	}
	void loadShadow(Res r, System.Action onLoaded = null)
	{
		r.load<GameObject>(SHADOW_KEY, PathDef.TYPE.EFFECT, _addResInfo.shadowName, onLoaded);
	}

	/// <summary>
	/// Builds the avatar under a new root named with PLAYER_NAME_PREFIX. The root is stored in
	/// r.root before the body check, so destroy still removes it when the body asset is absent. The
	/// body instance must carry an Animator; root motion is turned off and an AnimEventReceiver is
	/// added for blink values and effect color.
	/// </summary>
	void instantiateAvatar(Res r)
	{
		AbstractCharacter.Avatar avatar = _avatarInfo;
		if(avatar == null)					return;

		AbstractMasterAvatar.GENDER gender = avatar.gender;
		MasterAvatarCostumeHead hat = avatar.hat;
		MasterAvatarFace face = avatar.face;
		MasterAvatarHair hair = avatar.hair;
		uint skinColorNo = avatar.skinColorId;
		uint hairColorNo = avatar.hairColorId;
		uint eyeColorNo = avatar.eyeColorId;
		List<MasterAvatarAccessory> accs = avatar.accessories;

		_root = new GameObject("Player_" + _charaName);
		r.root = _root;
		GameObject body = r.getRes<GameObject>((int)AVATAR_RESOURCE.COS_BODY);
		if (body == null)								return;

		_avatar = Object.Instantiate(body) as GameObject;
		_avatar.transform.SetParent(_root.transform, false);
		_anim = _avatar.GetComponent<Animator>();
		Sys.assert(_anim != null, "Animator.GetComponent failed.");
		_anim.applyRootMotion = false;

		_animReceiver = _avatar.AddComponent<AnimEventReceiver>();
		initSetColorDelegate();

		Texture skinColors = r.getRes<Texture>((int)AVATAR_RESOURCE.COLOR_MAP);
		setSkin(_avatar, "skin", skinColors, skinColorNo);
		int accOffset = 0;
		// 装備品.
		bool undispFace = false;
		bool undispHair = false;
		accs.ForEach((mAcc) =>
		{
			if(mAcc == null)	return;
			undispFace |= mAcc.undispFace;
			undispHair |= mAcc.undispHair;
			// Prefabs are read back in the same ACCE + n order they were loaded. This count goes
			// up only for accessories that were loaded, skipping the same ones the load step skips,
			// so both loops must walk the same list in the same order for each prefab to reach the
			// right accessory.
			if(string.IsNullOrEmpty(mAcc.getResPath(gender)))	return;
			GameObject prefab = r.getRes<GameObject>((int)AVATAR_RESOURCE.ACCE + accOffset++);
			if(prefab == null)		return;
			GameObject inst = Object.Instantiate(prefab) as GameObject;
			attachPart(_avatar, inst, mAcc);
			setOffset(inst, mAcc, gender);
		});

		// Face parts are built only when shown: skin tint on the head mesh, eye texture with eye
		// and skin tints, and mouth texture. _head is set here, which enables blinking.
		if(!undispFace)
		{
			// 顔.
			GameObject fPrefab = r.getRes<GameObject>((int)AVATAR_RESOURCE.FACE);
			if (fPrefab != null)
			{
				GameObject fInst = Object.Instantiate(fPrefab) as GameObject;
				attachPart(_avatar, fInst, face);
				setOffset(fInst, face, gender);
				setSkin(fInst, "head", skinColors, skinColorNo);
				Texture eyeTexPref = r.getRes<Texture>((int)AVATAR_RESOURCE.EYE_TEX);
				Texture eyeColorMap = r.getRes<Texture>((int)AVATAR_RESOURCE.COLOR_MAP);
				setEye(fInst, eyeTexPref, eyeColorMap, eyeColorNo, skinColorNo);
				Texture mouthTex = r.getRes<Texture>((int)AVATAR_RESOURCE.MOUTH_TEX);
				setMouth(fInst, mouthTex);
				_head = fInst;
			}
		}

		// Hair gets only the hair color row. Its blend shape depends on both hair and hat, so a
		// bare head keeps the prefab's default shape.
		if(!undispHair)
		{
			// 髪.
			GameObject hPrefab = r.getRes<GameObject>((int)AVATAR_RESOURCE.HAIR);
			if (hPrefab != null)
			{
				GameObject hInst = Object.Instantiate(hPrefab) as GameObject;
				attachPart(_avatar, hInst, hair);
				setOffset(hInst, hair, gender);
				Texture colorMap = r.getRes<Texture>((int)AVATAR_RESOURCE.COLOR_MAP);
				setColorMap(hInst, colorMap, AVATAR_COLOR_MAP.HAIR, hairColorNo);
				if(hair != null && hat != null)
					setShape(hInst, hair.getShapeIdx(hat.id, gender));
			}
		}

		// 耳・尻尾.
		GameObject bPrefab = r.getRes<GameObject>((int)AVATAR_RESOURCE.COS_HEAD);
		// Head costume attaches by the hat's master data; its offset depends on the hair id, so it
		// can sit differently per hairstyle.
		if (bPrefab != null)
		{
			GameObject bInst = Object.Instantiate(bPrefab) as GameObject;
			attachPart(_avatar, bInst, hat);
			if(hat != null && hair != null)
				setOffset(bInst, hat.getOffset(hair.id, gender));
		}

		// Runs after every part is parented so all of them get the layer.
		_root.SetLayerRecursively(Layer.ALL_3D);
	}

	/// <summary>
	/// Re-applies the open eye texture with the same colors; does nothing until a face exists.
	/// </summary>
	void openAvatarEye()
	{
		if(_head == null)	return;
		Res r = _resources[(int)RESOURCE.AVATAR];
		if(r == null)					return;
		AbstractCharacter.Avatar avatar = _avatarInfo;
		if(avatar == null)					return;

		Texture eyeTexPref = r.getRes<Texture>((int)AVATAR_RESOURCE.EYE_TEX);
		Texture eyeColorMap = r.getRes<Texture>((int)AVATAR_RESOURCE.COLOR_MAP);
		setEye(_head, eyeTexPref, eyeColorMap, avatar.eyeColorId, avatar.skinColorId);
	}
	/// <summary>
	/// Same as opening but with the closed eye texture chosen by gender at load time.
	/// </summary>
	void closeAvatarEye()
	{
		if(_head == null)	return;
		Res r = _resources[(int)RESOURCE.AVATAR];
		if(r == null)					return;
		AbstractCharacter.Avatar avatar = _avatarInfo;
		if(avatar == null)					return;

		Texture closeEyeTexPref = r.getRes<Texture>((int)AVATAR_RESOURCE.CLOSE_EYE_TEX);
		Texture eyeColorMap = r.getRes<Texture>((int)AVATAR_RESOURCE.COLOR_MAP);
		setEye(_head, closeEyeTexPref, eyeColorMap, avatar.eyeColorId, avatar.skinColorId);
	}


	/// <summary>
	/// Destroying the root also destroys the body and all attached parts beneath it; the cached
	/// references are cleared so later calls see no avatar.
	/// </summary>
	void destroyAvatar(Res r)
	{
		Object.Destroy(r.root);
		
		r.root = null;
		_animReceiver = null;
		_anim = null;
		_avatar = null;
		_root = null;
	}


	/// <summary>
	/// The root here is the loaded controller asset itself, not an instance, so destroyAnim only
	/// drops the reference and unload releases the asset.
	/// </summary>
	void instantiateAnim(Res r)
	{
		RuntimeAnimatorController prefab = r.getRes<RuntimeAnimatorController>(ANIM_KEY);
		Sys.assert(prefab != null, "prefab is null.");
		r.root = prefab;
	}
	void destroyAnim(Res r)
	{
		r.root = null;
	}


	void instantiateGun(Res r)
	{
		GameObject prefab = r.getRes<GameObject>(GUN_KEY);
		Sys.assert(prefab != null, "prefab is null.");
		GameObject go = Object.Instantiate(prefab) as GameObject;
		// Instantiate adds a clone suffix to the name; copying the prefab name keeps the plain
		// asset name.
		go.name = prefab.name;
		Sys.assert(go != null, "Object.Instantiate failed.");
		go.SetLayerRecursively(Layer.ALL_3D);
		r.root = go;
	}
	void destroyGun(Res r)
	{
		Object.Destroy(r.root);
		r.root = null;
	}


	void instantiateShadow(Res r)
	{
		GameObject prefab = r.getRes<GameObject>(SHADOW_KEY);
		Sys.assert(prefab != null, "prefab is null.");
		GameObject go = Object.Instantiate(prefab) as GameObject;
		Sys.assert(go != null, "Object.Instantiate failed.");
		go.SetLayerRecursively(Layer.ALL_3D);
		r.root = go;
	}
	void destroyShadow(Res r)
	{
		Object.Destroy(r.root);
		r.root = null;
	}


	void entryBlinkEyeOpen(FSMSystem fsm)
	{
		openAvatarEye();
		_eyeBlinkTimer = 0.0f;
	}
	void entryBlinkEyeClose(FSMSystem fsm)
	{
		closeAvatarEye();
		_eyeBlinkTimer = 0.0f;
	}
	/// <summary>
	/// Timer counts up from entry; after 1.5 s each call has a 1% chance to close, checked once per
	/// call.
	/// </summary>
	FSMSystem.ACTION execBlinkEyeRandomOpen(FSMSystem fsm)
	{
		_eyeBlinkTimer += Time.deltaTime;
		if(_eyeBlinkTimer > BLINK_EYE_OPEN_TIME && Random.Range(0.0f, 1.0f) <= BLINK_EYE_CLOSE_RATE)
			fsm.setState<BLINK_EYE_STATE>(BLINK_EYE_STATE.RANDOM_CLOSE);
		return FSMSystem.ACTION.NONE;
	}
	/// <summary>
	/// Reopens after 0.12 s, which re-enters RANDOM_OPEN and restarts its timer.
	/// </summary>
	FSMSystem.ACTION execBlinkEyeRandomClose(FSMSystem fsm)
	{
		_eyeBlinkTimer += Time.deltaTime;
		if(_eyeBlinkTimer > BLINK_EYE_CLOSE_TIME)
			fsm.setState<BLINK_EYE_STATE>(BLINK_EYE_STATE.RANDOM_OPEN);
		return FSMSystem.ACTION.NONE;
	}


	/// <summary>
	/// Per-slot holder: the instantiated root plus a table from handle key to load handle. getRes
	/// looks assets up through these handles.
	/// </summary>
	private class Res
	{
		private Object _root = null;				public Object root { get { return _root; } set { _root = value; } }
		private Hashtable _hdls = new Hashtable();

		/// <summary>
		/// An empty path completes at once and stores no handle, so getRes returns null for that
		/// key and callers skip that part. Hashtable.Add throws on a key already present, so a slot
		/// must be unloaded before loading the same key again.
		/// </summary>
		public void load<T>(int handleKey, PathDef.TYPE pathType, string path, System.Action onLoaded) where T : Object
		{
			System.Action onLoadedWithCheck = () =>
			{
				if (onLoaded != null) onLoaded();
			};

			if (string.IsNullOrEmpty(path))
			{
				onLoadedWithCheck();
				return;
			}
			IHandle hdl = SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<T>(pathType, path, (T res) =>
			{
				onLoadedWithCheck();
			}, ResourceManager.IMPORTANCE.NORMAL, NetworkRequest.PRIORITY.MIDDLE0);
			_hdls.Add(handleKey, new Hdl() { hdl = hdl, });
		}
		/// <summary>
		/// Pack form: loads by pack type and postfix, and marks the handle PACK so unload releases
		/// it with unloadPack.
		/// </summary>
		public void load<T>(int handleKey, PathDef.PACK_TYPE pathType, string postfix, System.Action onLoaded) where T : Object
		{
			System.Action onLoadedWithCheck = () =>
			{
				if(onLoaded != null) onLoaded();
			};
			IHandle hdl = SingletonBaseWithGameObject<ResourceManager>.getInstance().loadPackAsync<T>(pathType, postfix, () =>
			{
				onLoadedWithCheck();
			}, ResourceManager.IMPORTANCE.NORMAL, NetworkRequest.PRIORITY.MIDDLE0);
			_hdls.Add(handleKey, new Hdl() { type = Hdl.TYPE.PACK, hdl = hdl });
		}

		/// <summary>
		/// Releases each handle with the matching unload call, then empties the table. If no
		/// ResourceManager instance exists, the handles are kept.
		/// </summary>
		public void unload()
		{
			var rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
			if(rm != null)
			{
				foreach(DictionaryEntry kvp in _hdls)
				{
					Hdl _hdl = kvp.Value as Hdl;
					Hdl.TYPE _type = _hdl.type;
					IHandle _handle = _hdl.hdl;
					if(_type == Hdl.TYPE.SOLO)	rm.unload(_handle);
					else if(_type == Hdl.TYPE.PACK)	rm.unloadPack(_handle);
				}
				_hdls.Clear();
			}
		}

		/// <summary>
		/// Returns null when the key was never loaded, for example an empty path or a missing
		/// accessory slot.
		/// </summary>
		public T getRes<T>(int handleKey) where T : Object
		{
			T res = default(T);
			if (_hdls.ContainsKey(handleKey))
			{
				IHandle hdl = (_hdls[handleKey] as Hdl).hdl;
				res = SingletonBaseWithGameObject<ResourceManager>.getInstance().getResource<T>(hdl);
			}
			return res;
		}

		private class Hdl
		{
			public enum TYPE { SOLO, PACK }
			public TYPE type = TYPE.SOLO;
			public IHandle hdl = null;
		}
	}

	/// <summary>
	/// Four delegates for one RESOURCE slot, read through the table in load, instantiate, destroy
	/// and unload.
	/// </summary>
	private class ResourceFuncs
	{
		System.Action<Res, System.Action> _loadFunc = null;
		System.Action<Res> _instFunc = null;
		System.Action<Res> _destroyFunc = null;
		System.Action<Res> _unloadFunc = null;
		public ResourceFuncs( System.Action<Res, System.Action> loadFunc, System.Action<Res> instFunc, System.Action<Res> destroyFunc, System.Action<Res> unloadFunc )
		{
			_loadFunc = loadFunc;
			_instFunc = instFunc;
			_destroyFunc = destroyFunc;
			_unloadFunc = unloadFunc;
		}
		public System.Action<Res, System.Action> loadFunc { get { return _loadFunc; } }
		public System.Action<Res> instFunc { get { return _instFunc; } }
		public System.Action<Res> destroyFunc { get { return _destroyFunc; } }
		public System.Action<Res> unloadFunc { get { return _unloadFunc; } }
	}

	/// <summary>
	/// Asset names for the anim, gun and shadow slots; each defaults to the matching DEFAULT
	/// constant.
	/// </summary>
	public class AdditionalResourceInfo
	{
		string _animName = string.Empty;					public string animName { get { return _animName; } }
		string _gunName = string.Empty;					public string gunName { get { return _gunName; } }
		string _shadowName = string.Empty;					public string shadowName { get { return _shadowName; } }
		public AdditionalResourceInfo(string animName = DEFAULT_ANIM_NAME,
			string gunName = DEFAULT_GUN_NAME,
			string shadoeName = DEFAULT_SHADOW_NAME)
		{
			_animName = animName;
			_gunName = gunName;
			_shadowName = shadoeName;
		}
	}
}
