/*
 * Defines the contract for card selection along with two nested pieces that work with it. Result
 * carries a chosen card through local and server saves, together with its target points, units and
 * routes, its group number and its confusion flag. AbstractSelectTask is a point-selection task
 * that asks for confirmation in a two-button dialog. Subclasses implement addSelectTasks to queue
 * their selection work. The task stores which button was pressed in _nextSeq, and the dialog's
 * close callback reads it to either report the selected point and end or return to selecting.
 */
using System.Collections.Generic;

using UnityEngine;

public abstract class AbstractCardSelect
{
public abstract bool addSelectTasks(ITaskHolder tasks, GameMainScene scene, DungeonCard card, DungeonCard.EffectsOnSelects effectsOnSelects);

public class Result : ILocalSaveData, IServerSaveData
{
	private Card _card = null;
	private uint _groupNo = 0;
	// 混乱フラグ
	private bool _isConfuse = false;
	/// <summary>
	/// Starts with all four lists null; the points, units, moveRoute and routes properties read and
	/// write straight through it.
	/// </summary>
	private CardFunc.Target _target = new CardFunc.Target(null, null, null, null);
	private List<MasterCard.Effect> _effects = null;

	public uint groupNo
	{
		get { return this._groupNo; }
		set { this._groupNo = value; }
	}
	public List<GameMainDungeonPoint> points
	{
		get { return this._target.points; }
		set { this._target.points = value; }
	}
	public List<ISceneUnit> units
	{
		get { return this._target.units; }
		set { this._target.units = value; }
	}
	public List<uint> moveRoute
	{
		get { return this._target.moveRoute; }
		set { this._target.moveRoute = value; }
	}
	public List<List<uint>> routes
	{
		get { return this._target.routes; }
		set { this._target.routes = value; }
	}
	public bool isConfuse
	{
		get { return this._isConfuse; }
		set { this._isConfuse = value; }
	}
	public Card card
	{
		get { return this._card; }
		set { this._card = value; }
	}
	public List<MasterCard.Effect> effects
	{
		get
		{
			// Falls back to the card's master effects on first read and caches that list, so card
			// must be set first unless effects was assigned.
			if (this._effects == null)
			{
				this._effects = this.card.m.effects;
			}
			return this._effects;
		}
		set { this._effects = value; }
	}

	public Result()
	{
	}

	public void deserializeServerSave(Dictionary<string, object> data)
	{
		DataManager dm = SingletonBase<DataManager>.getInstance();
		MasterCardDriver mcd = dm.masterCard;
		// Cleared first so a save without a card entry leaves no card.
		this._card = null;
		DataParser.parse<Dictionary<string, object>>(data, "card", delegate(Dictionary<string, object> cardSave)
		{
			uint uid = DataParser.parse<uint>(cardSave, "uid");
			uint cardId = DataParser.parse<uint>(cardSave, "cardId");
			MasterCard m = mcd.get(cardId);
			Card card = CardFactory.create(uid, m, null);
			// The rebuilt card is given a callback to the local player's current class type id
			// before it reads its own state from the same entry.
			card.setGetCurrentClassTypeIdCb(new System.Func<uint>(dm.player.getMine().getCurrentCharacterClassTypeId));
			card.deserializeServerSave(cardSave);
			this._card = card;
		});
	}

	public void serializeLocalSave(Dictionary<string, object> dstData)
	{
		// The destination is always cleared first. Non-dungeon cards (types after COOP) and a missing card save
		// nothing.
		dstData.Clear();
		if (this.card == null || this.card.m.type > MasterCard.TYPE.COOP)
		{
			return;
		}
		dstData["groupNo"] = this._groupNo;
		this._target.serializeLocalSave(dstData);
		dstData["isConfuse"] = this._isConfuse;
	}

	public void deserializeLocalSave(Dictionary<string, object> srcData)
	{
		// Fields change only inside their parse callbacks, so a field that is not delivered keeps
		// its current value.
		DataParser.parse<uint>(srcData, "groupNo", delegate(uint saveGroupNo)
		{
			this._groupNo = saveGroupNo;
		});
		this._target.deserializeLocalSave(srcData);
		DataParser.parse<bool>(srcData, "isConfuse", delegate(bool saveConfuse)
		{
			this._isConfuse = saveConfuse;
		});
	}

	public void restoreSceneData(AbstractSceneRoot scene)
	{
		this._target.restoreSceneData(scene);
	}

	public void updateSceneReference(AbstractSceneRoot scene)
	{
		this._target.updateSceneReference(scene);
	}
}

public abstract class AbstractSelectTask : AbstractDungeonPointSelectTask
{
	protected Card _card;
	/// <summary>
	/// Set true in getStartCallback while entryConfirm builds the dialog, and false when either
	/// button is pressed; end checks it before closing an overlay.
	/// </summary>
	protected bool _isDialogOpen;

	private System.Action _onOpened;
	private System.Action _onEnd;

	private AbstractOverlay _dialog;
	protected SEQ _nextSeq;

	public AbstractSelectTask(GameMainScene scene, Card card) : base (scene)
	{
		Sys.assert(card != null, "card is null.");
		this._card = card;
	}

	public System.Action onOpened
	{
		get { return this._onOpened; }
		set { this._onOpened = value; }
	}

	public System.Action onEnd
	{
		get { return this._onEnd; }
		set { this._onEnd = value; }
	}

	public override void end()
	{
		if (this.skipSelect)
		{
			return;
		}

		base.end();

		if (this._isDialogOpen && this._dialog != null)
		{
			OverlayManager om = SingletonBaseWithGameObject<OverlayManager>.getInstance();
			om.endDispOverlay(this._dialog);
			// Cleared so a repeated end does not end the same overlay again.
			this._dialog = null;
		}
	}

	protected override void entryConfirm(FSMSystem fsm)
	{
		// Subclasses can override any getter below to change the text, buttons or callbacks.
		CommonDialogDoubleButtonParam param = new CommonDialogDoubleButtonParam();
		param.titleLabel = this.getTitleLabel();
		param.contentLabel = this.getContentLabel();
		param.leftButton = this.getLeftButtonParam();
		param.rightButton = this.getRightButtonParam();
		param.onStart = this.getStartCallback();
		param.onOpened = this.getOpenedCallback();
		param.onClose = this.getCloseCallback();
		param.onEnd = this.getEndCallback();
		this._taskQ.add(new GameMainWaitDialogTask(param, null, true, false));
	}

	public virtual string getTitleLabel()
	{
		DataManager dm = SingletonBase<DataManager>.getInstance();
		return dm.masterLocale.get(LocaleDef.COMMON.COMMON_039).msg;
	}

	public abstract string getContentLabel();

	public virtual CommonButtonParam getLeftButtonParam()
	{
		DataManager dm = SingletonBase<DataManager>.getInstance();
		return new CommonButtonParam(SoundDef.SE_COMMON.WINDOW_CANCEL)
		{
			callback = delegate ()
			{
				this._isDialogOpen = false;
				// Cancel goes back to point selection without reporting a point.
				this._nextSeq = (SEQ.SELECT);
			},
			label = dm.masterLocale.get(LocaleDef.COMMON.COMMON_013).msg,
		};
	}

	public virtual CommonButtonParam getRightButtonParam()
	{
		DataManager dm = SingletonBase<DataManager>.getInstance();

		return new CommonButtonParam(SoundDef.SE_COMMON.WINDOW_OPEN)
		{
			callback = delegate ()
			{
				this._isDialogOpen = false;
				// Confirm makes the close callback report the point before ending.
				this._nextSeq = (SEQ.END);
			},
			label = dm.masterLocale.get(LocaleDef.COMMON.COMMON_034).msg,
		};
	}

	public virtual System.Action getStartCallback()
	{
		this._isDialogOpen = true;
		return null;
	}

	public virtual System.Action getOpenedCallback()
	{
		return null;
	}

	public virtual System.Action getCloseCallback()
	{
		return delegate
		{
			if (this._nextSeq == SEQ.END)
			{
				// Only on confirm is the single _selectedPointId reported, wrapped in a
				// one-element list; the FSM then moves to _nextSeq either way.
				List<uint> selectedPointIds = new List<uint>();
				selectedPointIds.Add(this._selectedPointId);
				this.onSelected(selectedPointIds);
			}
			this._fsm.setState(this._nextSeq);
		};
	}

	public virtual System.Action getEndCallback()
	{
		return null;
	}
}
}
