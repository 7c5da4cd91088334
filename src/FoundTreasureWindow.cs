/*
 * Displays one found treasure as an image with a name and description. set first stores the
 * treasure and updates the image, then resets label visibility and hides the noise. After that it
 * dispatches on the treasure type to an overload that fills the labels. The lost types also
 * re-enable the noise overlay. Money and stone texts come from locale strings with the price put
 * in as a count.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class FoundTreasureWindow : AbstractPrefab {
  [SerializeField]
  TweenersPlayer _tweenersPlayer;
  [SerializeField]
  UILabel _name;
  [SerializeField]
  UILabel _desc;
  [SerializeField]
  UIWidget _noiseParent;
  [SerializeField]
  TweenersPlayer[] _noiseTpl;
  [SerializeField]
  FoundTreasureImage _treasureImage;

  IFoundTreasureContent _foundTreasure;

  /// <summary>
  /// Returns the treasure last passed to set, which may be null.
  /// </summary>
  public IFoundTreasureContent foundTreasure { get { return _foundTreasure; } }

  public void set(IFoundTreasureContent foundTreasure) {
    _foundTreasure = foundTreasure;
    _treasureImage.set(foundTreasure, AbstractTreasureImage.IMAGE_SIZE.MIDDLE);

    if(foundTreasure == null) {
      // With null, both labels are hidden and cleared and the noise is turned off.
      setActive(false, false);
      setLabel(string.Empty, string.Empty);
      return;
    }

    var type = foundTreasure.treasureType;

    var cardEnable = (type == Treasure.TYPE.CARD);
    // For any non-null treasure one of the two flags is true, so both labels end up shown. Only
    // the null path hides them.
    setActive(!cardEnable, cardEnable);

    // This runs after setActive has hidden the noise, so the Lost overload's re-enable takes
    // effect.
    switch(type) {
      case Treasure.TYPE.ITEM:
        set(foundTreasure as AbstractItem);
        break;
      case Treasure.TYPE.CARD:
        set(foundTreasure as PossessionCard);
        break;
      case Treasure.TYPE.LOST_SERIES:
      case Treasure.TYPE.LOST_ENEMY:
        set(foundTreasure as Lost);
        break;
      case Treasure.TYPE.MONEY:
        set(foundTreasure as FoundMoney);
        break;
      case Treasure.TYPE.STONE:
        set(foundTreasure as FoundStone);
        break;
      default:
        // An unknown type leaves the labels holding their previous text.
        Sys.assert(false, "Unknown type.");
        break;
    }
  }

  void Start() {
    Sys.assert(_tweenersPlayer != null, "tweenersPlayer is null.");
    Sys.assert(_name != null, "name is null.");
    Sys.assert(_desc != null, "desc is null.");
    Sys.assert(_treasureImage != null, "treasureImage is null.");

    // The start tweeners play once, when the object starts, not on each set.
    _tweenersPlayer.playStartTweenerList();
  }

  void setActive(bool textureEnable, bool cardEnable) {
    var labelEnable = (textureEnable || cardEnable);

    // SetActive is called only when the state differs, which skips redundant toggles.
    if(_name.gameObject.activeSelf != labelEnable) {
      _name.gameObject.SetActive(labelEnable);
    }

    if(_desc.gameObject.activeSelf != labelEnable) {
      _desc.gameObject.SetActive(labelEnable);
    }

    // Noise is turned off here for every type. The Lost overload shows it again.
    _noiseParent.gameObject.SetActive(false);
  }

  void set(AbstractItem item) {
    Sys.assert(item != null, "item is null.");
    setLabel(item.m.name, item.m.desc);
  }

  void set(PossessionCard card) {
    Sys.assert(card != null, "card is null.");
    setLabel(card.data.m.name, card.data.desc);
  }

  void set(Lost lost) {
    Sys.assert(lost != null, "lost is null.");
    _noiseParent.gameObject.SetActive(true);
    foreach(var tpl in _noiseTpl) {
      tpl.playWaitTweenerList();
    }
    // The name is read through ITreasureContent, and the description is read from lost.m directly.
    setLabel(((ITreasureContent)lost.m).name, lost.m.desc);
  }

  void set(FoundMoney money) {
    Sys.assert(money != null, "money is null.");
    var masterLocale = DataManager.getInstance().masterLocale;
    setLabel(masterLocale.get(LocaleDef.COMMON.ADV).msg,
      UIFormat.replaceCount(masterLocale.get(LocaleDef.COMMON.TREASURES_WINDOW_4).msg, money.treasure.price));
  }

  void set(FoundStone stone) {
    Sys.assert(stone != null, "stone is null.");
    var masterLocale = DataManager.getInstance().masterLocale;
    setLabel(masterLocale.get(LocaleDef.COMMON.SILVER).msg,
      UIFormat.replaceCount(masterLocale.get(LocaleDef.COMMON.SILVER_TEXT_1).msg, stone.treasure.price));
  }

  void setLabel(string name, string desc) {
    _name.text = name;
    _desc.text = desc;
  }
}
