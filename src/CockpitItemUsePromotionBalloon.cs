/*
 * Shows a balloon in the cockpit that prompts the player to use an item while the current
 * character is in a state that item addresses, currently only the dying state. Each frame, Update
 * rebuilds _dispInfos from the character's state and whether the item may be used on the current
 * dungeon floor. updateInfo then moves a four-state machine, and _fsm.execute runs the current
 * state. The states play hide, show and wait tween lists, and with more than one entry they rotate
 * through _dispInfos every _dispChangeTime seconds. A click is forwarded to the entry under
 * _dispInfosEnumerator, which opens the item dialog or a "don't have item" notice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CockpitItemUsePromotionBalloon : MonoBehaviour
{
	/// <summary>
	/// Machine states: UNDISP plays the hide animation, DISP plays the show animation, and the two
	/// IDLE states rest after each of them.
	/// </summary>
	private enum STATE
	{
		UNDISP,
		IDLE_UNDISP,
		DISP,
		IDLE_DISP
	}

	/// <summary>
	/// Keys of _dispInfos, one per reason the balloon may prompt for an item.
	/// </summary>
	private enum STATUS
	{
		DYING
	}

	/// <summary>
	/// One prompt kind; subclasses supply the item id and the image, and this base turns that id
	/// into an item effect type for lookups.
	/// </summary>
	private abstract class AbstractDispInfo
	{
		/// <summary>
		/// Returns true only when the item dialog was opened; the character argument is not read
		/// here.
		/// </summary>
		public bool onClick(AbstractUIRoot ui, Player player, PlayerCharacter character)
		{
			uint targetItemId = this.getTargetItemId();
			Dictionary<uint, AbstractItem> targetItems = this.getTargetItems(player);
			// With no matching item, the notice can only be queued through a cockpit controller,
			// so any other UI root gets no feedback.
			if (targetItems.Count <= 0)
			{
				AbstractCockpitController abstractCockpitController = ui as AbstractCockpitController;
				if (abstractCockpitController == null)
				{
					return false;
				}
				this.dispDontHaveItemDialogTasks(abstractCockpitController, targetItemId);
				return false;
			}
			else
			{
				// Opens the item dialog filtered to the single effect type of the target item.
				ui.dispItemDialog(new EnumBit32<MasterItem.EFFECT_TYPE>(new MasterItem.EFFECT_TYPE[]
				{
					this.getTargetItemEffectType()
				}));
				return true;
			}
		}

		public abstract void setDispInfo(TreasureImage image);

		/// <summary>
		/// Called every frame while the balloon rests shown, so the tint follows item stock and
		/// button state live.
		/// </summary>
		public void update(Player player, CockpitItemUsePromotionBalloon balloon)
		{
			Dictionary<uint, AbstractItem> targetItems = this.getTargetItems(player);
			// Tinted as enabled only if the button is enabled and the player holds at least one
			// item of the target effect type.
			bool flag = balloon.button.isEnabled && targetItems.Count > 0;
			balloon.image.setColor((!flag) ? balloon.disableColor : balloon.enableColor);
		}

		/// <summary>
		/// Queues a one-button confirm dialog whose text is the DONT_HAVE_ITEM locale format filled
		/// with the target item's master name.
		/// </summary>
		private void dispDontHaveItemDialogTasks(AbstractCockpitController cockpit, uint itemId)
		{
			DataManager instance = SingletonBase<DataManager>.getInstance();
			MasterLocaleDriver masterLocale = instance.masterLocale;
			MasterItemDriver masterItem = instance.masterItem;
			CommonDialogSingleButtonParam commonDialogSingleButtonParam = new CommonDialogSingleButtonParam();
			commonDialogSingleButtonParam.titleLabel = masterLocale.get(LocaleDef.COMMON.CONFIRM).msg;
			commonDialogSingleButtonParam.contentLabel = string.Format(masterLocale.get(LocaleDef.ITEM.DONT_HAVE_ITEM).msg, new object[]
			{
				masterItem.get(itemId).name
			});
			commonDialogSingleButtonParam.button.label = masterLocale.get(LocaleDef.COMMON.OK).msg;
			cockpit.addDialogTask(new GameMainWaitDialogTask(commonDialogSingleButtonParam, null, true, false));
		}

		protected abstract uint getTargetItemId();

		private MasterItem.EFFECT_TYPE getTargetItemEffectType()
		{
			uint targetItemId = this.getTargetItemId();
			MasterItem masterItem = SingletonBase<DataManager>.getInstance().masterItem.get(targetItemId);
			return masterItem.effectType;
		}

		/// <summary>
		/// Matches by effect type, not item id, so any item sharing the target's effect counts as
		/// held.
		/// </summary>
		private Dictionary<uint, AbstractItem> getTargetItems(Player player)
		{
			return player.getItemsCurrentCharacterByEffectType(this.getTargetItemEffectType());
		}
	}

	/// <summary>
	/// Prompt shown while the character is dying; it displays and targets the item id given at
	/// construction.
	/// </summary>
	private class DispInfoDying : CockpitItemUsePromotionBalloon.AbstractDispInfo
	{
		private uint _itemId;

		public DispInfoDying(uint itemId)
		{
			this._itemId = itemId;
		}

		public override void setDispInfo(TreasureImage image)
		{
			MasterItemDriver masterItem = SingletonBase<DataManager>.getInstance().masterItem;
			image.set(masterItem.get(this._itemId), AbstractTreasureImage.IMAGE_SIZE.MIDDLE);
		}

		protected override uint getTargetItemId()
		{
			return this._itemId;
		}
	}

	[SerializeField]
	private TweenersPlayer _animPlayer;

	[SerializeField]
	private UIButtonCustom _button;

	[SerializeField]
	private TreasureImage _treasureImage;

	/// <summary>
	/// Seconds each entry stays shown before rotating, checked only when more than one entry
	/// exists.
	/// </summary>
	[SerializeField]
	private float _dispChangeTime = 1f;

	[SerializeField]
	private Color _enableColor = Color.white;

	[SerializeField]
	private Color _disableColor = Color.gray;

	[SerializeField]
	private int _dyingItemId = 4;

	private FSMSystem _fsm = new FSMSystem();

	private float _dispTime;

	/// <summary>
	/// Entries currently eligible for display, keyed by reason; setInfos adds and removes them each
	/// frame.
	/// </summary>
	private Dictionary<CockpitItemUsePromotionBalloon.STATUS, CockpitItemUsePromotionBalloon.AbstractDispInfo> _dispInfos = new Dictionary<CockpitItemUsePromotionBalloon.STATUS, CockpitItemUsePromotionBalloon.AbstractDispInfo>();

	/// <summary>
	/// Marks the entry being shown. A Dictionary enumerator cannot be advanced after the dictionary
	/// changes, so it is replaced whenever the set changes.
	/// </summary>
	private Dictionary<CockpitItemUsePromotionBalloon.STATUS, CockpitItemUsePromotionBalloon.AbstractDispInfo>.Enumerator _dispInfosEnumerator;

	/// <summary>
	/// Maps item effect types to LocaleDef.ITEM values stored as boxed ints, read by
	/// getEffectTypeLocale.
	/// </summary>
	private static Hashtable ITEM_EFFECT_TYPE_LOCALES;

	protected UIButtonCustom button
	{
		get
		{
			return this._button;
		}
	}

	protected TreasureImage image
	{
		get
		{
			return this._treasureImage;
		}
	}

	protected Color enableColor
	{
		get
		{
			return this._enableColor;
		}
	}

	protected Color disableColor
	{
		get
		{
			return this._disableColor;
		}
	}

	/// <summary>
	/// Builds the effect-type locale table once, before the type is first used.
	/// </summary>
	static CockpitItemUsePromotionBalloon()
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add(MasterItem.EFFECT_TYPE.HEAL_HP, 1194);
		hashtable.Add(MasterItem.EFFECT_TYPE.TREASURE_UNLOCK, 1195);
		hashtable.Add(MasterItem.EFFECT_TYPE.TREASURE_FRAGMENT, 1196);
		hashtable.Add(MasterItem.EFFECT_TYPE.CLASS_TICKET, 1197);
		hashtable.Add(MasterItem.EFFECT_TYPE.REVIVAL, 1198);
		hashtable.Add(MasterItem.EFFECT_TYPE.DUNGEON_RETRY_TICKET, 1199);
		hashtable.Add(MasterItem.EFFECT_TYPE.MASTER_MEDAL, 1200);
		hashtable.Add(MasterItem.EFFECT_TYPE.HEAL_LUCK, 1201);
		hashtable.Add(MasterItem.EFFECT_TYPE.HEAL_HP_SUB_LUCK, 1202);
		hashtable.Add(MasterItem.EFFECT_TYPE.ADD_CHARACTER, 1203);
		CockpitItemUsePromotionBalloon.ITEM_EFFECT_TYPE_LOCALES = hashtable;
	}

	public void setItemUsePromBalloonButtonEnabled(bool enabled)
	{
		this._button.enabled = enabled;
	}

	/// <summary>
	/// Returns false when nothing is listed or there is no local player; otherwise the entry
	/// currently shown handles the click.
	/// </summary>
	public bool onClick(AbstractUIRoot ui)
	{
		if (this._dispInfos.Count <= 0)
		{
			return false;
		}
		Player mine = SingletonBase<DataManager>.getInstance().player.getMine();
		if (mine == null)
		{
			return false;
		}
		PlayerCharacter currentPlayerCharacter = mine.getCurrentPlayerCharacter();
		return this._dispInfosEnumerator.Current.Value.onClick(ui, mine, currentPlayerCharacter);
	}

	/// <summary>
	/// Yields an empty string for effect types missing from the table instead of throwing.
	/// </summary>
	private static string getEffectTypeLocale(MasterLocaleDriver ml, MasterItem.EFFECT_TYPE effectType)
	{
		if (!CockpitItemUsePromotionBalloon.ITEM_EFFECT_TYPE_LOCALES.ContainsKey(effectType))
		{
			return string.Empty;
		}
		LocaleDef.ITEM item = (LocaleDef.ITEM)((int)CockpitItemUsePromotionBalloon.ITEM_EFFECT_TYPE_LOCALES[effectType]);
		return ml.get(item).msg;
	}

	/// <summary>
	/// Start runs before the first Update, so the machine is initialised before Update first calls
	/// execute.
	/// </summary>
	private void Start()
	{
		Sys.assert(this._animPlayer != null, "animPlayer is null.");
		Sys.assert(this._button != null, "button is null.");
		Sys.assert(this._treasureImage != null, "treasureImage is null.");
		this.initFsm();
	}

	/// <summary>
	/// Order matters: the entries are refreshed, then the state is adjusted for the change, then
	/// the current state runs with the new data.
	/// </summary>
	private void Update()
	{
		Player mine = SingletonBase<DataManager>.getInstance().player.getMine();
		if (mine == null)
		{
			return;
		}
		PlayerCharacter currentPlayerCharacter = mine.getCurrentPlayerCharacter();
		if (currentPlayerCharacter == null)
		{
			return;
		}
		bool isChanged = this.setInfos(currentPlayerCharacter);
		this.updateInfo(isChanged);
		this._fsm.execute();
	}

	/// <summary>
	/// Each setInfoX result is OR-ed in, so the result is true if any reason's entry was added or
	/// removed.
	/// </summary>
	private bool setInfos(PlayerCharacter character)
	{
		bool flag = false;
		return flag | this.setInfoDying(character);
	}

	/// <summary>
	/// Keeps the DYING entry present exactly when the item is usable on this floor and the
	/// character is dying; returns true only when it adds or removes the entry.
	/// </summary>
	private bool setInfoDying(PlayerCharacter character)
	{
		uint dyingItemId = (uint)this._dyingItemId;
		if (!this.useItemEnabled(character, dyingItemId))
		{
			if (!this._dispInfos.ContainsKey(CockpitItemUsePromotionBalloon.STATUS.DYING))
			{
				return false;
			}
			this._dispInfos.Remove(CockpitItemUsePromotionBalloon.STATUS.DYING);
			return true;
		}
		else
		{
			if (character.isDying())
			{
				if (this._dispInfos.ContainsKey(CockpitItemUsePromotionBalloon.STATUS.DYING))
				{
					return false;
				}
				this._dispInfos.Add(CockpitItemUsePromotionBalloon.STATUS.DYING, new CockpitItemUsePromotionBalloon.DispInfoDying(dyingItemId));
				return true;
			}
			if (!this._dispInfos.ContainsKey(CockpitItemUsePromotionBalloon.STATUS.DYING))
			{
				return false;
			}
			this._dispInfos.Remove(CockpitItemUsePromotionBalloon.STATUS.DYING);
			return true;
		}
	}

	/// <summary>
	/// With nothing to show, the balloon is sent to UNDISP unless it already rests hidden. This
	/// restarts the hide animation every frame while in UNDISP, DISP or IDLE_DISP.
	/// </summary>
	private void updateInfo(bool isChanged)
	{
		if (this._dispInfos.Count <= 0)
		{
			if (this._fsm.getCurState<CockpitItemUsePromotionBalloon.STATE>() != CockpitItemUsePromotionBalloon.STATE.IDLE_UNDISP)
			{
				this._fsm.setState<CockpitItemUsePromotionBalloon.STATE>(CockpitItemUsePromotionBalloon.STATE.UNDISP);
			}
			return;
		}
		// An unchanged set leaves the current entry and state alone, so rotation continues.
		if (!isChanged)
		{
			return;
		}
		// A new enumerator is needed after any change. A resting balloon then restarts: hidden
		// goes to DISP, and shown goes to UNDISP to hide and redisplay. In UNDISP or DISP the
		// running animation simply continues.
		this.resetCurDispInfo();
		switch (this._fsm.getCurState<CockpitItemUsePromotionBalloon.STATE>())
		{
		case CockpitItemUsePromotionBalloon.STATE.IDLE_UNDISP:
			this._fsm.setState<CockpitItemUsePromotionBalloon.STATE>(CockpitItemUsePromotionBalloon.STATE.DISP);
			break;
		case CockpitItemUsePromotionBalloon.STATE.IDLE_DISP:
			this._fsm.setState<CockpitItemUsePromotionBalloon.STATE>(CockpitItemUsePromotionBalloon.STATE.UNDISP);
			break;
		}
	}

	/// <summary>
	/// Leaves the enumerator on the first entry. The caller must ensure at least one exists before
	/// reading Current.
	/// </summary>
	private void resetCurDispInfo()
	{
		this._dispInfosEnumerator = this._dispInfos.GetEnumerator();
		this._dispInfosEnumerator.MoveNext();
	}

	/// <summary>
	/// Advances to the next entry and wraps to the first at the end. With one entry, MoveNext fails
	/// and the reset returns to that same entry.
	/// </summary>
	private void setNextDispInfo()
	{
		if (this._dispInfos.Count <= 0)
		{
			return;
		}
		if (this._dispInfosEnumerator.MoveNext())
		{
			return;
		}
		this.resetCurDispInfo();
	}

	private void initFsm()
	{
		Dictionary<CockpitItemUsePromotionBalloon.STATE, FSMState> dictionary = new Dictionary<CockpitItemUsePromotionBalloon.STATE, FSMState>();
		dictionary.Add(CockpitItemUsePromotionBalloon.STATE.UNDISP, new FSMState(new FSMState.FSMEntry(this.entryUndisp), new FSMState.FSMExecute(this.executeUndisp), new FSMState.FSMExit(this.exitUndisp)));
		dictionary.Add(CockpitItemUsePromotionBalloon.STATE.IDLE_UNDISP, new FSMState(new FSMState.FSMEntry(this.entryIdleUndisp), new FSMState.FSMExecute(this.executeIdleUndisp), new FSMState.FSMExit(this.exitIdleUndisp)));
		dictionary.Add(CockpitItemUsePromotionBalloon.STATE.DISP, new FSMState(new FSMState.FSMEntry(this.entryDisp), new FSMState.FSMExecute(this.executeDisp), new FSMState.FSMExit(this.exitDisp)));
		dictionary.Add(CockpitItemUsePromotionBalloon.STATE.IDLE_DISP, new FSMState(new FSMState.FSMEntry(this.entryIdleDisp), new FSMState.FSMExecute(this.executeIdleDisp), new FSMState.FSMExit(this.exitIdleDisp)));
		this._fsm.init<CockpitItemUsePromotionBalloon.STATE>(dictionary);
		// Starts hidden; UNDISP's execute then chooses between resting hidden and showing.
		this._fsm.setState<CockpitItemUsePromotionBalloon.STATE>(CockpitItemUsePromotionBalloon.STATE.UNDISP);
	}

	private void entryUndisp(FSMSystem fsm)
	{
		this._animPlayer.playEndTweenerList();
	}

	/// <summary>
	/// Waits for the hide animation to finish, then shows the next entry if any exist, else rests
	/// hidden.
	/// </summary>
	private FSMSystem.ACTION executeUndisp(FSMSystem fsm)
	{
		if (!this._animPlayer.isEndTweenerListEnded())
		{
			return FSMSystem.ACTION.END;
		}
		CockpitItemUsePromotionBalloon.STATE state = (this._dispInfos.Count <= 0) ? CockpitItemUsePromotionBalloon.STATE.IDLE_UNDISP : CockpitItemUsePromotionBalloon.STATE.DISP;
		fsm.setState<CockpitItemUsePromotionBalloon.STATE>(state);
		return FSMSystem.ACTION.BREAK;
	}

	/// <summary>
	/// Rotation happens on leaving UNDISP, so each hide-then-show cycle displays the following
	/// entry.
	/// </summary>
	private void exitUndisp(FSMSystem fsm)
	{
		this.setNextDispInfo();
	}

	/// <summary>
	/// Loads the current entry's item image before starting the show animation.
	/// </summary>
	private void entryDisp(FSMSystem fsm)
	{
		this._dispInfosEnumerator.Current.Value.setDispInfo(this._treasureImage);
		this._animPlayer.playStartTweenerList();
	}

	/// <summary>
	/// Waits for the show animation to finish, then hands over to the machine's next state.
	/// </summary>
	private FSMSystem.ACTION executeDisp(FSMSystem fsm)
	{
		if (!this._animPlayer.isStartTweenerListEnded())
		{
			return FSMSystem.ACTION.END;
		}
		fsm.next();
		return FSMSystem.ACTION.BREAK;
	}

	private void exitDisp(FSMSystem fsm)
	{
	}

	/// <summary>
	/// Restarts the rotation timer on each entry into the resting shown state.
	/// </summary>
	private void entryIdleDisp(FSMSystem fsm)
	{
		this._dispTime = 0f;
		this._animPlayer.playWaitTweenerList();
	}

	private FSMSystem.ACTION executeIdleDisp(FSMSystem fsm)
	{
		Player mine = SingletonBase<DataManager>.getInstance().player.getMine();
		this._dispInfosEnumerator.Current.Value.update(mine, this);
		// A single entry never rotates and stays shown until the set changes.
		if (this._dispInfos.Count <= 1)
		{
			return FSMSystem.ACTION.END;
		}
		// Example: with _dispChangeTime 1 and two entries, about one second of frames accumulates
		// here before hiding and showing the other entry.
		this._dispTime += Time.deltaTime;
		if (this._dispTime < this._dispChangeTime)
		{
			return FSMSystem.ACTION.END;
		}
		fsm.setState<CockpitItemUsePromotionBalloon.STATE>(CockpitItemUsePromotionBalloon.STATE.UNDISP);
		return FSMSystem.ACTION.BREAK;
	}

	private void exitIdleDisp(FSMSystem fsm)
	{
	}

	private void entryIdleUndisp(FSMSystem fsm)
	{
	}

	private FSMSystem.ACTION executeIdleUndisp(FSMSystem fsm)
	{
		return FSMSystem.ACTION.END;
	}

	private void exitIdleUndisp(FSMSystem fsm)
	{
	}

	/// <summary>
	/// Usability depends only on the character's current dungeon id and floor id, checked by
	/// ItemUtils.
	/// </summary>
	private bool useItemEnabled(PlayerCharacter character, uint itemId)
	{
		DungeonPlay dungeon = character.dungeon;
		uint dungeonId = dungeon.dungeonId;
		uint floorId = dungeon.floorId;
		return ItemUtils.useItemEnabled(dungeonId, floorId, itemId);
	}
}
