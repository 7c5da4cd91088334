/*
 * Fills a player's character detail dialog: name, level and class labels, a grade icon, and a
 * scrolling list of every ranking with the character's rank. It also builds a 3D model
 * asynchronously and aims the OVERLAY_3D camera at the rendering area. The model arrives in a
 * callback and is stored in _avatar. onEnd later destroys and unloads it with the same RESOURCES
 * array. The list layout is refreshed once right away and again after the start animation
 * finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// Shows one character of a player, with every ranking, class info and a 3D model rendered by the
/// OVERLAY_3D camera.
/// </summary>
public class FriendDetailDialog : AbstractDialog<FriendDetailDialogParam> {
  /// <summary>
  /// The same array is used to load the model and to unload it, so the resources freed match those
  /// loaded.
  /// </summary>
  static readonly CharacterModel.RESOURCE[] RESOURCES = new[] {
    CharacterModel.RESOURCE.AVATAR, CharacterModel.RESOURCE.ANIM,
  };

  /// <summary>
  /// Maps avatar gender to the UI animation resource. A gender not listed yields null.
  /// </summary>
  static readonly Hashtable ANIM = new Hashtable {
    { AbstractMasterAvatar.GENDER.MALE, "p_anim_ui_male" },
    { AbstractMasterAvatar.GENDER.FEMALE, "p_anim_ui_female" },
  };

  [SerializeField]
  SavingObjectScrollView _scrollview;
  [SerializeField]
  ScrollRankingCell _cellPrefab;
  [SerializeField]
  UIWidget _renderingArea;
  [SerializeField]
  UILabel _playerName;
  [SerializeField]
  UILabel _charaName;
  [SerializeField]
  UILabel _level;
  [SerializeField]
  UILabel _className;
  [SerializeField]
  ClassImage _classEmblem;
  [SerializeField]
  UILabel _presentLocation;
  [SerializeField]
  GameObject _gradeParent;
  [SerializeField]
  AvatarSkillWindow _skillWindow;

  [SerializeField]
  GameObject _overlayNear2d;

  [SerializeField]
  RankingGradeIcon.DISP_TYPE _dispType = RankingGradeIcon.DISP_TYPE.NORMAL;
  /// <summary>
  /// Number of rows the ranking scroll view shows; it is passed to init.
  /// </summary>
  [SerializeField]
  int _cellCountV = 6;
  [SerializeField]
  Vector2 _alignmentOffset = Vector2.zero;
  [SerializeField]
  Vector3 _cameraPos = Vector3.zero;
  [SerializeField]
  Vector3 _cameraRot = Vector3.zero;

  CharacterModel _avatar;

  public void onClickAvatarSkill() {
    // Opens the skill window when it is not shown and closes it when it is, each with its own
    // sound.
    UIInteractionUtils.clickSwitchButtonProc(
        () => { return !_skillWindow.isView; },
        _skillWindow.dispStart,
        _skillWindow.dispEnd,
        null,
        SoundDef.SE_COMMON.COMMAND, SoundDef.SE_COMMON.PREV_PAGE, SoundDef.SE_COMMON.NEXT_PAGE);
  }

  protected override IEnumerator initDialog() {
    Sys.assert(_scrollview != null, "scrollview is null.");
    Sys.assert(_cellPrefab != null, "cellPrefab is null.");
    Sys.assert(_playerName != null, "player is null.");
    Sys.assert(_charaName != null, "charaName is null.");
    Sys.assert(_level != null, "level is null.");
    Sys.assert(_className != null, "className is null.");
    Sys.assert(_classEmblem != null, "classEmblem is null.");
    Sys.assert(_presentLocation != null, "presentLocation is null.");
    Sys.assert(_gradeParent != null, "gradeParent is null.");

    // Registered so the list is laid out again once the start animation ends. onEnd clears it.
    addDialogStartAnimOnFinishedCB(refreshScrollView);

    var character = param.character;
    if(character == null) {
      // When no character is given, as when the dialog is opened from the friend list, the
      // player's first enabled character is used.
      character = param.player.getEnableCharacters().First();
    }

    _playerName.text = character.name;
    _charaName.text = character.name;
    _level.text = character.level.ToString();
    _className.text = character.avatar.classInfo.name;
    _classEmblem.set(character.avatar.classInfo);
    UIClassGrade.setGradePrefab(
        _gradeParent.transform, character.avatar.classInfo.grade, _dispType);

    _scrollview.init<ScrollRankingCell.Data, ScrollRankingCell>(
        _cellPrefab.gameObject, (uint)_cellCountV, 1,
        UIScrollView.Movement.Vertical);

    var dataManager = DataManager.getInstance();
    var masterRanking = dataManager.masterRanking;
    // Text shown in place of a rank number when there is no rank.
    var NONE = dataManager.masterLocale.get(LocaleDef.RANKING.UI_MY_RANK).msg;
    var getAllSortedDispId = masterRanking.getAllSortedDispId();
    // Adds one cell per ranking in display order. Example: displayRank 12 shows "12". A missing
    // ranking or a displayRank of 0 shows the NONE text.
    foreach(var r in getAllSortedDispId) {
      var rankingId = r.rankingId;
      uint rank = 0;
      if(character.isExistRanking(rankingId)) {
        rank = character.getRanking(rankingId).displayRank;
      }
      _scrollview.addData(new ScrollRankingCell.Data(masterRanking.get(rankingId), rank == 0 ? NONE : rank.ToString()), _alignmentOffset);
    }

    // This first layout runs now; the registered callback repeats it after the animation.
    refreshScrollView();

    var avatarClone = character.avatar.Clone() as AbstractCharacter.Avatar;
    CharacterModelUtils.createCharacterModel(
        character.name, avatarClone, RESOURCES,
        (model) => {
          // The model can arrive after the dialog is destroyed. Unity's null comparison is then
          // true, so the model is destroyed and unloaded instead of attached.
          if(this == null) {
            destoyModel(model);
            return;
          }
          _avatar = model;
          _avatar.root.transform.parent = transform;
          // Moving the model to the OVERLAY_3D layer makes only that camera render it.
          _avatar.root.SetLayerRecursively((int)CameraManager.LAYER.OVERLAY_3D);
        },
        new CharacterModel.AdditionalResourceInfo(
          ANIM[character.avatar.gender] as string,
          "w_gun_01",
          "p_circle_shadow"),
        false);

    _skillWindow.setData(character.avatar.classInfo);

    // The OVERLAY_3D camera is shared, so its pose and viewport are set again each time this dialog
    // opens.
    var camera = CameraManager.getInstance().getCamera(CameraManager.LAYER.OVERLAY_3D);
    camera.transform.position = _cameraPos;
    camera.transform.rotation = Quaternion.Euler(_cameraRot);
    // The viewport is derived from the rendering widget so the model appears inside it.
    CameraUtils.setViewportFromUIWidget(_renderingArea, camera);

    yield break;
  }

  protected override void preStartAnim() {
    base.preStartAnim();

    // Moves the near overlay objects onto their 2D overlay layer just before the start animation.
    _overlayNear2d.SetLayerRecursively((int)CameraManager.LAYER.OVERLAY_NEAR_2D);
  }

  protected override void onEnd() {
    base.onEnd();

    // If the model has not arrived yet, _avatar is null and nothing is destroyed here.
    destoyModel(_avatar);
    clearDialogStartAnimOnFinishedCB();
  }

  protected override bool close(Action callback = null) {
    // The caller's callback runs first, then the skill window is closed.
    return base.close(() => {
        callCallback(callback);
        _skillWindow.dispEnd();
    });
  }

  /// <summary>
  /// Destroys the model, then unloads its resources. Null does nothing.
  /// </summary>
  void destoyModel(CharacterModel model) {
    if(model == null) {
      return;
    }
    model.destroy();
    model.unload(RESOURCES);
    model = null;
  }

  void refreshScrollView() {
    // Re-lays out the cells, scrolls back to the start, then redraws.
    _scrollview.reposition();
    _scrollview.resetPosition();
    _scrollview.refresh();
  }
}
