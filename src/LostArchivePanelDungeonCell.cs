/*
 * Scroll-list cell for one dungeon. updateView shows the dungeon's name, a completion bar scaled
 * by compRate and a NEW marker, and starts an async load of the icon texture when the shown
 * texture's name differs from the dungeon's prefabName. The load callback drops results for a
 * destroyed cell or for data that has changed since, and scales the texture to fit inside
 * _iconTextureSizeMax. A click passes the dungeon's series ids to the predicate set in init.
 */
using System;
using UnityEngine;

public class LostArchivePanelDungeonCell : AbstractScrollObject<LostArchivePanelDungeonCell.Data>
{
	[SerializeField]
	private CommonLoading _loadingIcon;

	[SerializeField]
	private UILabel _dungeonName;

	[SerializeField]
	private UIButtonCustom _buttonDetail;

	[SerializeField]
	private UITexture _dungeonIcon;

	[SerializeField]
	private UISprite _completeGage;

	[SerializeField]
	private UIWidget _newIcon;

	[SerializeField]
	private TweenersPlayer _newPlayer;

	[SerializeField]
	private UIWidget _iconTextureSizeMax;

	/// <summary>
	/// Set by init; its result becomes the click condition, and with no predicate set the condition
	/// is false.
	/// </summary>
	private Predicate<uint[]> _onClick;

	private IHandle _imageHdl;

	public LostArchivePanelDungeonCell()
	{
	}

	public void init(Predicate<uint[]> onClick)
	{
		this._onClick = onClick;
	}

	public void onClick()
	{
		UIInteractionUtils.clickIconButtonProc(() => (this._onClick == null ? false : this._onClick(base.data.dungeon.seriesIds)), null, null, SoundDef.SE_COMMON.SELECT_DECIDE, SoundDef.SE_COMMON.SELECT_ERR, SoundDef.SE_COMMON.SELECT_ERR);
	}

	protected override void Start()
	{
		base.Start();
		Sys.assert(this._loadingIcon != null, "loadingIcon is null.");
		Sys.assert(this._dungeonName != null, "dungeon Name is null.");
		Sys.assert(this._buttonDetail != null, "button Detail is null.");
		Sys.assert(this._dungeonIcon != null, "dungeon Icon is null.");
		Sys.assert(this._completeGage != null, "complete Gage is null.");
		Sys.assert(this._newIcon != null, "new Icon is null.");
		Sys.assert(this._newPlayer != null, "newPlayer is null.");
	}

	protected override void updateView()
	{
		// A reload happens only when no texture is shown or the shown one belongs to another
		// dungeon, so refreshing the same data reuses the texture; the old handle is released
		// first.
		if (this._dungeonIcon.mainTexture == null || this._dungeonIcon.mainTexture.name != base.data.dungeon.prefabName)
		{
			this.unloadImage();
			this.loadImage(base.data.dungeon.prefabName);
		}
		this._dungeonName.text = base.data.dungeon.name;
		// compRate is used directly as the bar's x scale, so a rate of 0.5 halves its width.
		this._completeGage.transform.SetLocalScaleX(base.data.compRate);
		this._newIcon.gameObject.SetActive(base.data.isNew);
		if (base.data.isNew)
		{
			this._newPlayer.playWaitTweenerList();
		}
	}

	private void loadImage(string imageName)
	{
		this._dungeonIcon.mainTexture = null;
		this._loadingIcon.dispStart();
		this._imageHdl = SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<Texture2D>(PathDef.TYPE.DUNGEON_ICON, string.Concat("Icons/", imageName), (Texture2D tex) => {
			// this == null uses Unity's destroyed-object check, so a callback that arrives after
			// the cell is destroyed is ignored.
			if (this == null)
			{
				return;
			}
			if (tex == null)
			{
				return;
			}
			// Cells are reused for other data, so a texture whose name no longer matches the
			// cell's current dungeon is discarded.
			if (base.data != null && base.data.dungeon.prefabName != tex.name)
			{
				return;
			}
			this._dungeonIcon.mainTexture = tex;
			this._dungeonIcon.height = tex.height;
			this._dungeonIcon.width = tex.width;
			// The smaller ratio fits the whole texture inside the max widget; for example, a
			// 100x100 max and a 200x50 texture give min(100/50, 100/200) = 0.5.
			float scale = Mathf.Min((float)this._iconTextureSizeMax.height / (float)tex.height, (float)this._iconTextureSizeMax.width / (float)tex.width);
			this._dungeonIcon.transform.SetLocalScale(scale, scale, 1f);
			// Whether the texture is still missing is passed to the loading indicator.
			this._loadingIcon.disp(this._dungeonIcon.mainTexture == null);
		}, ResourceManager.IMPORTANCE.NORMAL, NetworkRequest.PRIORITY.MIDDLE0, false);
	}

	private void unloadImage()
	{
		// No-op when nothing was loaded; clearing the handle keeps a later call from unloading it
		// twice.
		if (this._imageHdl == null)
		{
			return;
		}
		SingletonBaseWithGameObject<ResourceManager>.getInstance().unload(this._imageHdl);
		this._imageHdl = null;
	}

	/// <summary>
	/// Values for one cell, fixed at construction: the dungeon master row, its completion rate and
	/// whether it is new.
	/// </summary>
	public class Data
	{
		private MasterDungeon _dungeon;

		private float _compRate;

		private bool _isNew;

		public MasterDungeon dungeon
		{
			get
			{
				return this._dungeon;
			}
		}

		public float compRate
		{
			get
			{
				return this._compRate;
			}
		}

		public bool isNew
		{
			get
			{
				return this._isNew;
			}
		}

		public Data(MasterDungeon dungeon, float compRate, bool isNew)
		{
			this._dungeon = dungeon;
			this._compRate = compRate;
			this._isNew = isNew;
		}
	}
}
