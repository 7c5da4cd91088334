/*
 * Root UI for the lost archive screen. As prefabs are created, onCreatedPrefab collects those
 * implementing ILostArchiveUIObject and binds the top and center objects, calling init on each
 * with this root. Later calls such as onClickReturnButton forward to the center object, so it must
 * exist by then. Button states and selection icons are applied to the serialized _buttons array
 * through the base class's generic helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LostArchiveUI : AbstractUIRoot
{
	[SerializeField]
	private LostArchiveScene _scene;

	/// <summary>
	/// Inspector-set pairs of a button key and its UIButtonCustom; the base helpers match these
	/// against the button state data.
	/// </summary>
	[SerializeField]
	private LostArchiveUI.Button[] _buttons;

	private LostArchiveUICenterObject _centerObject;

	private LostArchiveUITopObject _topObject;

	private TaskQueue _taskQ = new TaskQueue();

	private List<ILostArchiveUIObject> _uiObjects = new List<ILostArchiveUIObject>();

	public override AbstractMasterUIButtonStateBase.TYPE uiType
	{
		get
		{
			return AbstractMasterUIButtonStateBase.TYPE.LOST_ARCHIVE;
		}
	}

	public LostArchiveScene scene
	{
		get
		{
			return this._scene;
		}
	}

	public LostArchiveUI()
	{
	}

	public override void init()
	{
		base.init();
	}

	public void moveToUnionBase()
	{
		this._scene.moveToUnionBase();
	}

	public bool onClickReturnButton()
	{
		// Returns the center object's answer; this needs the center prefab to have been created
		// and bound.
		return this._centerObject.onClickReturnButton();
	}

	public override void setButtonState(AbstractMasterUIButtonStateBase data)
	{
		// The data is cast with as, so state data of another type reaches the helper as null.
		this.setButtonState<MasterLostArchiveUIButtonState.BUTTON, MasterLostArchiveUIButtonState, LostArchiveUI.Button>(data as MasterLostArchiveUIButtonState, this._buttons);
	}

	public override void setButtonSelectionIcon(AbstractMasterUIButtonStateBase data, Action<CommonSelectionTargetIcon> onEnd)
	{
		this.instantiateSelectionIcons<MasterLostArchiveUIButtonState.BUTTON, MasterLostArchiveUIButtonState, LostArchiveUI.Button>(data as MasterLostArchiveUIButtonState, this._buttons, onEnd);
	}

	public bool checkSceneRunTask()
	{
		return this.scene.isRunTask;
	}

	protected override void Start()
	{
		base.Start();
		Sys.assert(this._scene != null, "scene is null.");
	}

	protected override void Update()
	{
		base.Update();
		// The base update runs before this root's own task queue.
		this._taskQ.execute();
	}

	protected override void onCreatedPrefab(AbstractUIRoot.PrefabCreateParam prefabParam, AbstractPrefab go)
	{
		// One prefab can pass more than one of these checks, and each match is handled.
		ILostArchiveUIObject lostArchiveUIObject = go as ILostArchiveUIObject;
		if (lostArchiveUIObject != null)
		{
			this._uiObjects.Add(lostArchiveUIObject);
		}
		LostArchiveUITopObject lostArchiveUITopObject = go as LostArchiveUITopObject;
		if (lostArchiveUITopObject != null)
		{
			this._topObject = lostArchiveUITopObject;
			this._topObject.init(this);
		}
		LostArchiveUICenterObject lostArchiveUICenterObject = go as LostArchiveUICenterObject;
		if (lostArchiveUICenterObject != null)
		{
			this._centerObject = lostArchiveUICenterObject;
			this._centerObject.init(this);
		}
	}

	/// <summary>
	/// Serializable so that each entry of _buttons can be edited in the inspector.
	/// </summary>
	[Serializable]
	private class Button : AbstractUIRoot.IButton<MasterLostArchiveUIButtonState.BUTTON>
	{
		[SerializeField]
		private MasterLostArchiveUIButtonState.BUTTON _key;

		[SerializeField]
		private UIButtonCustom _button;

		public UIButtonCustom button
		{
			get
			{
				return this._button;
			}
		}

		public MasterLostArchiveUIButtonState.BUTTON key
		{
			get
			{
				return this._key;
			}
		}

		public Button()
		{
		}
	}
}
