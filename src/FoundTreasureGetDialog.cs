/*
 * Shows a found treasure in a single-button dialog and plays a sound chosen from its type.
 * initDialog reads the treasure from the dialog param and hands it to set. set updates the image
 * and the noise effect, and stores a sound key in _soundKey that onStart plays later. The sound
 * therefore matches the treasure only when initDialog has run before onStart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public class FoundTreasureGetDialog : CommonDialogSingleButton {
  /// <summary>
  /// Maps card rarity to a sound. A rarity missing from this table leaves the current key as it is.
  /// </summary>
  static readonly Hashtable RARITY_SOUNDS = new Hashtable {
    { CardRarity.TYPE.NORMAL, SoundDef.SE_COMMON.ITEM_SMALL },
    { CardRarity.TYPE.RARE, SoundDef.SE_COMMON.ITEM_SMALL },
    { CardRarity.TYPE.SRARE, SoundDef.SE_COMMON.ITEM_BIG  },
    { CardRarity.TYPE.SSRARE, SoundDef.SE_COMMON.ITEM_BIG  },
    { CardRarity.TYPE.URARE, SoundDef.SE_COMMON.ITEM_LAST   },
  };

  [SerializeField]
  UIWidget _noiseParent;
  [SerializeField]
  TweenersPlayer[] _noiseTpl;
  [SerializeField]
  FoundTreasureImage _treasureImage;

  /// <summary>
  /// Starts as the small item sound, so cards without a mapped rarity keep this sound.
  /// </summary>
  SoundDef.SE_COMMON _soundKey = SoundDef.SE_COMMON.ITEM_SMALL;

  public override void onStart(Action<AbstractOverlay> endCallback = null) {
    base.onStart(endCallback);

    SoundManager.getInstance().playSE(_soundKey);
  }

  protected override IEnumerator initDialog() {
    // The base coroutine is started on its own and not waited for, so the image is set right away
    // in this frame.
    StartCoroutine(base.initDialog());

    updateTreasureImage();

    yield break;
  }

  protected override void preStartAnim() {
    NewTutorialManager.getInstance().execTutorial(NewTutorialDef.TIMING.GET_TREASURE);
  }

  void updateTreasureImage() {
    // A param of another type leaves the image, the sound key and the noise untouched.
    var p = param as IFoundTreasureGetDialogParam;
    if(p == null) {
      return;
    }

    set(p.foundTreasure);
  }

  void set(IFoundTreasureContent treasure) {
    // The image is given the treasure before the null check, so a null treasure still reaches it.
    _treasureImage.set(treasure, AbstractTreasureImage.IMAGE_SIZE.MIDDLE);

    if(treasure == null) {
      return;
    }

    // Noise is hidden first so that only the lost-type branch turns it back on.
    _noiseParent.gameObject.SetActive(false);

    var type = treasure.treasureType;

    switch(type) {
      case Treasure.TYPE.ITEM:
      case Treasure.TYPE.MONEY:
        _soundKey = SoundDef.SE_COMMON.ITEM_SMALL;
        break;
      case Treasure.TYPE.CARD:
        // Example: a PossessionCard of rarity SRARE gets ITEM_BIG. A card of an unmapped rarity
        // keeps the previous key.
        if(treasure is PossessionCard && RARITY_SOUNDS.ContainsKey(((PossessionCard)treasure).data.m.rarity.type)) {
          _soundKey = (SoundDef.SE_COMMON)RARITY_SOUNDS[((PossessionCard)treasure).data.m.rarity.type];
        }
        break;
      case Treasure.TYPE.LOST_SERIES:
      case Treasure.TYPE.LOST_ENEMY:
        set(treasure as Lost);
        _soundKey = SoundDef.SE_COMMON.ITEM_LAST;
        break;
      case Treasure.TYPE.STONE:
        _soundKey = SoundDef.SE_COMMON.ITEM_LAST;
        break;
      default:
        // An unknown type only asserts and keeps the current sound key.
        Sys.assert(false, "Found treasure get dialog unknown treasure type " + type);
        break;
    }
  }

  /// <summary>
  /// Shows the noise overlay and starts the wait tweeners on each noise player.
  /// </summary>
  void set(Lost lost) {
    _noiseParent.gameObject.SetActive(true);
    foreach(var tpl in _noiseTpl) {
      tpl.playWaitTweenerList();
    }
  }
}

/// <summary>
/// Holds the treasure that the dialog reads through IFoundTreasureGetDialogParam.
/// </summary>
public class FoundTreasureGetDialogParam : CommonDialogSingleButtonParam, IFoundTreasureGetDialogParam {
  IFoundTreasureContent _foundTreasure;

  public IFoundTreasureContent foundTreasure {
    get { return _foundTreasure; }
    set { _foundTreasure = value; }
  }
}
