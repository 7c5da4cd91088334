/*
 * Renders one cell in a scroll list of other real players' characters: ranker number, name, level,
 * HP numbers and gauge, avatar, and a row of status icons. Data carries the ranker number, the
 * character and an avatar texture, which may arrive later from AvatarIconManager. updateView,
 * invoked through the base scroll object, copies everything from Data into the widgets and
 * rebuilds the icon row each time. A click passes the cell's character to the predicate given to
 * init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CockpitRealPlayerCell : AbstractScrollObject<CockpitRealPlayerCell.Data>
{
	/// <summary>
	/// Row model; when no icon texture is passed, it requests one from AvatarIconManager.
	/// </summary>
	public class Data
	{
		private uint _rankersNo;

		private RealPlayerCharacter _rPlayer;

		private Texture _texture;

		public uint rankersNo
		{
			get
			{
				return this._rankersNo;
			}
		}

		public RealPlayerCharacter rPlayer
		{
			get
			{
				return this._rPlayer;
			}
		}

		public Texture texture
		{
			get
			{
				return this._texture;
			}
		}

		/// <summary>
		/// onLoaded is invoked either from the manager's callback after the avatar arrives, or
		/// immediately here when a texture is passed. Until then texture stays null, and a cell
		/// refreshed earlier shows no avatar.
		/// </summary>
		public Data(uint rankersNo, RealPlayerCharacter rPlayer, Action onLoaded = null, Texture iconTextute = null)
		{
			this._rankersNo = rankersNo;
			this._rPlayer = rPlayer;
			if (object.Equals(iconTextute, null))
			{
				AvatarIconManager instance = SingletonBaseWithGameObject<AvatarIconManager>.getInstance();
				instance.create(this._rPlayer, delegate(Texture tex)
				{
					this._texture = tex;
					if (onLoaded == null)
					{
						return;
					}
					onLoaded();
				});
				return;
			}
			this._texture = iconTextute;
			if (onLoaded == null)
			{
				return;
			}
			onLoaded();
		}
	}

	[SerializeField]
	private UILabel _levelLabel;

	[SerializeField]
	private UILabel _hpCurrentLabel;

	[SerializeField]
	private UILabel _hpMaxLabel;

	[SerializeField]
	private UISprite _hpGauge;

	[SerializeField]
	private UISprite _moreCondition;

	[SerializeField]
	private UILabel _nameLabel;

	[SerializeField]
	private UILabel _rankersNoLabel;

	[SerializeField]
	private UIGrid _iconParent;

	[SerializeField]
	private GameObject _conditionIconPrefab;

	[SerializeField]
	private GameObject _enemyIconPrefab;

	[SerializeField]
	private GameObject _mapIconPrefab;

	[SerializeField]
	private GameObject _infoIconPrefab;

	[SerializeField]
	private UITexture _charaIcon;

	[SerializeField]
	private BoxCollider _collider;

	[SerializeField]
	private UIWidget _iconSize;

	[SerializeField]
	private float _iconScale;

	/// <summary>
	/// Set by init; onClickCell asserts it is present.
	/// </summary>
	private Predicate<RealPlayerCharacter> _clickCallback;

	public void init(Predicate<RealPlayerCharacter> clickCallBack)
	{
		this._clickCallback = clickCallBack;
	}

	/// <summary>
	/// Routes the tap through clickIconButtonProc with system and default tap sounds, handing over
	/// the character of the cell's current data.
	/// </summary>
	public void onClickCell()
	{
		Sys.assert(this._clickCallback != null, "Click Call Back is none.");
		UIInteractionUtils.clickIconButtonProc(() => this._clickCallback(base.data.rPlayer), null, null, SoundDef.SE_COMMON.TAP_BTN_SYSTEM, SoundDef.SE_COMMON.TAP_BTN_DEFAULT, SoundDef.SE_COMMON.TAP_BTN_DEFAULT);
	}

	public void setboxColliderEnable(bool enebled)
	{
		this._collider.enabled = enebled;
	}

	protected override void Start()
	{
		base.Start();
		Sys.assert(this._levelLabel != null, "Level Label is null.");
		Sys.assert(this._hpCurrentLabel != null, "HP Label is null.");
		Sys.assert(this._hpMaxLabel != null, "HP Label is null.");
		Sys.assert(this._hpGauge != null, "HP Gauge is null.");
		Sys.assert(this._moreCondition != null, "more Condition sprite is null.");
		Sys.assert(this._nameLabel != null, "Name Label is null.");
		Sys.assert(this._rankersNoLabel != null, "RankersNo Label is null.");
		Sys.assert(this._iconParent != null, "icon Parent is null.");
		Sys.assert(this._collider != null, "collider is null.");
	}

	/// <summary>
	/// Asserts data is present, then refreshes the labels and icons before setting the avatar
	/// texture.
	/// </summary>
	protected override void updateView()
	{
		Sys.assert(base.data != null, "Cant get the RealPC.");
		this.updateCell();
		this.setTexture(base.data.texture);
	}

	private void updateCell()
	{
		RealPlayerCharacter rPlayer = base.data.rPlayer;
		this.setHp(rPlayer.hp);
		this.setHpMax(rPlayer.hpMax);
		this.setHpGauge(rPlayer.hp, rPlayer.hpMax);
		this.setLevel(rPlayer.level);
		this.setName(rPlayer.name);
		this.setRankersNo(base.data.rankersNo);
		this.createConditionIcon(rPlayer);
	}

	private void setRankersNo(uint rankersNo)
	{
		this._rankersNoLabel.text = rankersNo.ToString();
	}

	private void setName(string name)
	{
		this._nameLabel.text = name;
	}

	private void setHp(uint hp)
	{
		this._hpCurrentLabel.text = hp.ToString();
	}

	private void setHpMax(uint hpMax)
	{
		this._hpMaxLabel.text = hpMax.ToString();
	}

	/// <summary>
	/// Example: level 12 is shown as "Lv.12".
	/// </summary>
	private void setLevel(uint level)
	{
		this._levelLabel.text = "Lv." + level.ToString();
	}

	/// <summary>
	/// Clears the previous icons, then rebuilds them in this order: an optional request icon, one
	/// icon per debuff category with active conditions, an optional tolerance icon, and finally a
	/// grid reposition.
	/// </summary>
	private void createConditionIcon(RealPlayerCharacter character)
	{
		this._iconParent.transform.DestroyChildrenWithDetach();
		// A request other than NONE is looked up in REQUEST_TYPES to choose an enemy, map or info
		// prefab.
		DungeonPlay.REQUEST dispRequest = character.dispRequest;
		if (dispRequest != DungeonPlay.REQUEST.NONE)
		{
			GameObject gameObject = null;
			Sys.assert(DungeonPlay.REQUEST_TYPES.ContainsKey(dispRequest), "unknown request " + dispRequest);
			DungeonPlay.REQUEST_TYPE rT = (DungeonPlay.REQUEST_TYPE)DungeonPlay.REQUEST_TYPES[dispRequest];
			switch (rT)
			{
			case DungeonPlay.REQUEST_TYPE.ENEMY:
				gameObject = this._enemyIconPrefab;
				break;
			case DungeonPlay.REQUEST_TYPE.MAP:
				gameObject = this._mapIconPrefab;
				break;
			case DungeonPlay.REQUEST_TYPE.DEBUFF:
				gameObject = this._infoIconPrefab;
				break;
			default:
				gameObject = null;
				break;
			}
			GameObject iconObj = UnityEngine.Object.Instantiate(gameObject) as GameObject;
			Sys.assert(iconObj != null, "Cant create the game object.");
			iconObj.transform.SetParent(this._iconParent.transform, false);
			CockpitIconRequestCell component = iconObj.GetComponent<CockpitIconRequestCell>();
			CockpitIconRequestCell.IconData data = new CockpitIconRequestCell.IconData(dispRequest, true);
			Sys.assert(component != null, string.Concat(new object[]
			{
				"Please add CockpitIconRequestCell component in GameObject. : ",
				iconObj.name,
				"\nRequest:",
				dispRequest
			}));
			component.setData(data);
			// A non-positive _iconScale falls back to a scale of 1. The icon's collider is turned
			// off so taps reach the cell.
			component.setIconSize((this._iconScale <= 0f) ? 1f : this._iconScale);
			component.setActiveCollider(false);
		}
		// Iterates every DEBUFF category except NONE and counts how many of its character
		// conditions are active.
		IEnumerable<AbstractUnit.DEBUFF> enumerable = Enum.GetValues(typeof(AbstractUnit.DEBUFF)) as IEnumerable<AbstractUnit.DEBUFF>;
		using (IEnumerator<AbstractUnit.DEBUFF> enumerator = enumerable.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				AbstractUnit.DEBUFF current = enumerator.Current;
				if (current != AbstractUnit.DEBUFF.NONE)
				{
					bool flag = false;
					List<AbstractUnit.CONDITION> debuffWithCategory = AbstractUnit.getDebuffWithCategory(current, AbstractUnit.UNIT_TYPE.CHARACTER);
					int num = 0;
					using (List<AbstractUnit.CONDITION>.Enumerator conditionEnumerator = debuffWithCategory.GetEnumerator())
					{
						while (conditionEnumerator.MoveNext())
						{
							AbstractUnit.CONDITION condition = conditionEnumerator.Current;
							if (character.isCondition(condition))
							{
								flag = true;
								num++;
							}
						}
					}
					// One icon per category, labelled with its count; e.g. if two conditions in a
					// category are active, the icon is initialised with 2.
					if (flag)
					{
						GameObject iconObj = UnityEngine.Object.Instantiate(this._conditionIconPrefab) as GameObject;
						Sys.assert(iconObj != null, "Cant create the game object.");
						iconObj.transform.SetParent(this._iconParent.transform, false);
						iconObj.SetLayerRecursively((int)CameraManager.LAYER.FAR_2D);
						ConditionDialogMidCatIcon icon = iconObj.GetComponent<ConditionDialogMidCatIcon>();
						Sys.assert(icon != null, "Please add ConditionDialogMidCatIcon component in GameObject. : " + iconObj.name);
						icon.init(current, num);
						icon.setIconSize(this._iconSize);
						icon.clearName();
					}
				}
			}
		}
		// Temporary attribute tolerances are shown as one extra icon, initialised as WEAKNESS with
		// the number of entries.
		int toleranceCount = character.getTmpDebuffAttrTolerance().Count;
		if (toleranceCount > 0)
		{
			GameObject iconObj = UnityEngine.Object.Instantiate(this._conditionIconPrefab) as GameObject;
			Sys.assert(iconObj != null, "Cant create the game object.");
			iconObj.transform.SetParent(this._iconParent.transform, false);
			iconObj.SetLayerRecursively((int)CameraManager.LAYER.FAR_2D);
			ConditionDialogMidCatIcon icon = iconObj.GetComponent<ConditionDialogMidCatIcon>();
			Sys.assert(icon != null, "Please add ConditionDialogMidCatIcon component in GameObject. : " + iconObj.name);
			icon.init(BattleAttr.TOLERANCE.WEAKNESS, toleranceCount);
			icon.setIconSize(this._iconSize);
			icon.clearName();
		}
		// Lays out the newly created icons within the grid.
		this._iconParent.Reposition();
	}

	/// <summary>
	/// The fill is hp divided by hpMax; e.g. 30 of 120 gives a fill of 0.25.
	/// </summary>
	private void setHpGauge(uint hp, uint hpMax)
	{
		Sys.assert(hpMax != 0u, "hpMax is zero.");
		float fillAmount = (float)hp / (float)hpMax;
		this._hpGauge.fillAmount = fillAmount;
	}

	private void setTexture(Texture texture)
	{
		this._charaIcon.mainTexture = texture;
	}
}
