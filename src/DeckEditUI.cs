/*
 * Root UI for deck editing. As child panel prefabs are created, it records them and keeps typed
 * references to the top-left, top-right and center panels. init stores the player, remembers the
 * current character and frames in each panel. Button states and selection icons are applied to the
 * root's buttons and to every panel's buttons. The scene's move to the union base runs through
 * here, behind a save prompt when the deck is edited.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeckEditUI : AbstractUIRoot
{
  [SerializeField]
  private DeckEditScene _scene;
  [SerializeField]
  private UIPanel _uiPanel;
  [SerializeField]
  private TweenersPlayer _tweenersPlayer;
  [SerializeField]
  private DeckEditUI.Button[] _buttons;
  private Player _player;
  /// <summary>
  /// The character id at init, written back to the player in destroy.
  /// </summary>
  private uint _startCharacterId;
  /// <summary>
  /// When true, leaving for the union base first opens a save confirmation.
  /// </summary>
  private bool _isEdited;
  private DeckEditUICenterObject _centerObject;
  private DeckEditUITopLeftObject _topLeftObject;
  private DeckEditUITopRightObject _topRightObject;
  private TaskQueue _taskQ = new TaskQueue(null, null);
  /// <summary>
  /// Filled by onCreatedPrefab and cleared in end.
  /// </summary>
  private List<IDeckEditUIObject> _uiObjects = new List<IDeckEditUIObject>();

  public DeckEditUI()
  {
  }

  public override AbstractMasterUIButtonStateBase.TYPE uiType
  {
    get
    {
      return AbstractMasterUIButtonStateBase.TYPE.DECK_EDIT;
    }
  }

  public UIPanel uiPanel
  {
    get
    {
      return this._uiPanel;
    }
  }

  public bool isEdited
  {
    get
    {
      return this._isEdited;
    }
    set
    {
      this._isEdited = value;
    }
  }

  /// <summary>
  /// Panels that are not AbstractDeckEditUIObject are skipped when framing in.
  /// </summary>
  public void init(Player player)
  {
    this.init();
    Sys.assert(player != null, "player is null.");
    this._player = player;
    this._startCharacterId = this._player.currentCharacterId;
    this._tweenersPlayer.playStartTweenerList();
    using (List<IDeckEditUIObject>.Enumerator enumerator = this._uiObjects.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        AbstractDeckEditUIObject editUiObject = enumerator.Current as AbstractDeckEditUIObject;
        if (!(editUiObject == null))
          editUiObject.frameIn();
      }
    }
  }

  /// <summary>
  /// Force-ends the queue and ends every panel, but keeps the list. It then puts the player's
  /// current character back to the one held at init.
  /// </summary>
  public void destroy()
  {
    this._taskQ.forceEnd();
    using (List<IDeckEditUIObject>.Enumerator enumerator = this._uiObjects.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.end();
    }
    this._player.setCurrentCharacterId(this._startCharacterId);
  }

  /// <summary>
  /// Ends the queue and the panels normally, then clears the list so the panels are not ended
  /// twice.
  /// </summary>
  public override void end()
  {
    this._taskQ.end();
    using (List<IDeckEditUIObject>.Enumerator enumerator = this._uiObjects.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.end();
    }
    this._uiObjects.Clear();
    base.end();
  }

  public void setCardCountLabel(int deckCardCount, int deckCardMax, int posCount, int allCardCount)
  {
    this._topLeftObject.setCardCountLabel(deckCardCount, deckCardMax, posCount, allCardCount);
  }

  public void moveToUnionBase()
  {
    this._scene.moveToUnionBase();
  }

  /// <summary>
  /// When edited, both dialog callbacks move to the union base, and the result is whether the
  /// dialog was created. Otherwise the scene's move result is returned directly.
  /// </summary>
  public bool onClickUnionBase()
  {
    if (this._isEdited)
      return this._centerObject.createSaveConfirmDialog(() => this._scene.moveToUnionBase(), () => this._scene.moveToUnionBase());
    return this._scene.moveToUnionBase();
  }

  /// <summary>
  /// Null data is ignored. The state is applied to the root's buttons and then to each panel's
  /// button array.
  /// </summary>
  public override void setButtonState(AbstractMasterUIButtonStateBase data)
  {
    if (data == null)
      return;
    MasterDeckEditUIButtonState masterButtonState = data as MasterDeckEditUIButtonState;
    this.setButtonState<MasterDeckEditUIButtonState.BUTTON, MasterDeckEditUIButtonState, DeckEditUI.Button>(masterButtonState, this._buttons);
    using (List<IDeckEditUIObject>.Enumerator enumerator = this._uiObjects.GetEnumerator())
    {
      while (enumerator.MoveNext())
        this.setButtonState<MasterDeckEditUIButtonState.BUTTON, MasterDeckEditUIButtonState, DeckEditUI.Button>(masterButtonState, enumerator.Current.buttons);
    }
  }

  public override void setButtonSelectionIcon(AbstractMasterUIButtonStateBase data, Action<CommonSelectionTargetIcon> onEnd)
  {
    this.instantiateSelectionIcons<MasterDeckEditUIButtonState.BUTTON, MasterDeckEditUIButtonState, DeckEditUI.Button>(data as MasterDeckEditUIButtonState, this._buttons, onEnd);
    using (List<IDeckEditUIObject>.Enumerator enumerator = this._uiObjects.GetEnumerator())
    {
      while (enumerator.MoveNext())
        this.instantiateSelectionIcons<MasterDeckEditUIButtonState.BUTTON, MasterDeckEditUIButtonState, DeckEditUI.Button>(data as MasterDeckEditUIButtonState, enumerator.Current.buttons, onEnd);
    }
  }

  protected override void Start()
  {
    base.Start();
    Sys.assert(this._scene != null, "scene is null.");
    Sys.assert(this._uiPanel != null, "uiPanel is null.");
    Sys.assert(this._tweenersPlayer != null, "tweenersPlayer is null.");
  }

  protected override void Update()
  {
    base.Update();
    this._taskQ.execute();
  }

  /// <summary>
  /// A prefab is added to the panel list when it implements the interface. A matching top-left,
  /// top-right or center type also becomes the typed reference and is initialised with this UI.
  /// </summary>
  protected override void onCreatedPrefab(PrefabCreateParam prefabParam, AbstractPrefab go)
  {
    IDeckEditUIObject editUiObject = go as IDeckEditUIObject;
    if (editUiObject != null)
      this._uiObjects.Add(editUiObject);
    DeckEditUITopLeftObject uiObject1 = go as DeckEditUITopLeftObject;
    if (uiObject1 != null)
    {
      this._topLeftObject = uiObject1;
      this._topLeftObject.init(this);
    }
    DeckEditUITopRightObject uiObject2 = go as DeckEditUITopRightObject;
    if (uiObject2 != null)
    {
      this._topRightObject = uiObject2;
      this._topRightObject.init(this);
    }
    DeckEditUICenterObject uiObject3 = go as DeckEditUICenterObject;
    if (!(uiObject3 != null))
      return;
    this._centerObject = uiObject3;
    this._centerObject.init(this);
  }

  /// <summary>
  /// Serialized pair of a button key and its button, as matched by the generic button-state
  /// helpers.
  /// </summary>
  [Serializable]
  public class Button : AbstractUIRoot.IButton<MasterDeckEditUIButtonState.BUTTON>
  {
    [SerializeField]
    private MasterDeckEditUIButtonState.BUTTON _key;
    [SerializeField]
    private UIButtonCustom _button;

    public Button()
    {
    }

    public MasterDeckEditUIButtonState.BUTTON key
    {
      get
      {
        return this._key;
      }
    }

    public UIButtonCustom button
    {
      get
      {
        return this._button;
      }
    }
  }
}
