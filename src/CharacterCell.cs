/*
 * Shows one player character as a list cell. init stores the character and the click callback and
 * sets the button's selected state. For an enabled character it fills the labels, loads the face
 * icon through AvatarIconManager and places the class grade prefab. For a disabled one it fills
 * most labels with the localized no-data text. onClick passes the stored character to the stored
 * callback through clickIconButtonProc. Start only asserts the serialized references.
 */
using System;
using UnityEngine;

public class CharacterCell : MonoBehaviour
{
  [SerializeField]
  private UISprite _frame;
  [SerializeField]
  private UIButtonCustom _button;
  [SerializeField]
  private UITexture _faceIcon;

  [SerializeField]
  private UILabel _charaName;
  [SerializeField]
  private UILabel _charaId;

  /// <summary>
  /// 配置場所.
  /// </summary>
  [SerializeField]
  private UILabel _place;
  [SerializeField]
  private UILabel _level;
  [SerializeField]
  private UILabel _curHp;
  [SerializeField]
  private UILabel _maxHp;
  [SerializeField]
  private UILabel _curLuck;
  [SerializeField]
  private UILabel _maxLuck;

  /// <summary>
  /// クラス.
  /// </summary>
  [SerializeField]
  private UILabel _class;
  /// <summary>
  /// 編成名.
  /// </summary>
  [SerializeField]
  private UILabel _deckName;

  /// <summary>
  /// 優先するランキング名.
  /// </summary>
  [SerializeField]
  private UILabel _rankName;

  /// <summary>
  /// 優先するランキング値.
  /// </summary>
  [SerializeField]
  private UILabel _ranking;

  [SerializeField]
  private GameObject _gradeParent;
  [SerializeField]
  private RankingGradeIcon.DISP_TYPE _dispType;

  private PlayerCharacter _character;
  private Func<PlayerCharacter, bool> _onClick;

  public int width
  {
    get { return _frame.width; }
  }

  public void init(Player player, PlayerCharacter character, bool selected, Func<PlayerCharacter, bool> onClick)
  {
    _character = character;
    _onClick = onClick;

    _button.selected = selected;

    string localeStr = SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.COMMON.NO_DATA).msg;

    // For a disabled character, the id, ranking name and ranking value are left empty, while every
    // other label shows the no-data text.
    if (_character.enabled)
    {
      AvatarIconManager iconMgr = SingletonBaseWithGameObject<AvatarIconManager>.getInstance();
      // The face texture is assigned inside the callback the icon manager invokes with the
      // texture, not on this line.
      iconMgr.create(_character, (tex) =>
        {
          _faceIcon.mainTexture = tex;
        });

      AbstractCharacter.Avatar avatar = _character.avatar;

      UIClassGrade.setGradePrefab(_gradeParent.transform, avatar.classInfo.grade, _dispType);

      DataManager dataMgr = SingletonBase<DataManager>.getInstance();
      MasterLocaleDriver localeMaster = dataMgr.masterLocale;
      MasterDungeonDriver dungeonMaster = dataMgr.masterDungeon;
      var dungeonId = _character.dungeon.dungeonId;
      // A dungeonId of 0 shows the localized LIST_NONE text. Any other id shows that dungeon's
      // master name.
      string locatonStr = (dungeonId == 0) ? localeMaster.get(LocaleDef.COMMON.LIST_NONE).msg : dungeonMaster.get(dungeonId).name;
      var pr = player.primaryRanking;
      string primaryRankingName = (pr != null) ? pr.name : string.Empty;
      uint primaryRankingVal = 0;
      string primaryRankingValStr = string.Empty;
      // With no primary ranking, both ranking labels are empty. If the character has no entry for
      // that ranking, only the name is shown. Rank 0 becomes the RN_NO_PLACE text and other ranks
      // their number, both followed by the RN_PLACE_RANK suffix; for example rank 5 becomes "5"
      // plus the suffix.
      if (pr != null)
      {
        if (_character.isExistRanking(pr.rankingId))
        {
          primaryRankingVal = _character.getRanking(pr.rankingId).rank;
          primaryRankingValStr =
            (primaryRankingVal == 0 ?
            localeMaster.get(LocaleDef.RANKING.RN_NO_PLACE).msg : primaryRankingVal.ToString()) +
            localeMaster.get(LocaleDef.RANKING.RN_PLACE_RANK).msg;
        }
      }

      // setLabels takes the id before the name, and the 12 strings must stay in its parameter
      // order, because it assigns them by position.
      setLabels(_character.dispCharaId.ToString(), _character.name, _character.level.ToString(), _character.hp.ToString(), _character.hpMax.ToString(),
                _character.luck.ToString(), _character.luckMax.ToString(), _character.curDeck.name, avatar.classInfo.name,
                locatonStr, primaryRankingName, primaryRankingValStr);
    }
    else
    {
      setLabels(string.Empty, localeStr, localeStr, localeStr, localeStr, localeStr, localeStr, localeStr, localeStr, localeStr, string.Empty, string.Empty);
    }
  }

  public void onClick()
  {
    // With no callback set the check returns false. Otherwise the callback's own result for this
    // character decides the outcome.
    UIInteractionUtils.clickIconButtonProc(() =>
    {
      if (_onClick == null)
      {
        return false;
      }
      return _onClick(_character);
    }, SoundDef.SE_COMMON.CANCEL, SoundDef.SE_COMMON.TAP2);
  }

  void Start()
  {
    Sys.assert(_frame != null, "frame is null.");
    Sys.assert(_button != null, "button is null.");
    Sys.assert(_faceIcon != null, "faceIcon is null.");
    Sys.assert(_charaId != null, "charaId is null.");
    Sys.assert(_place != null, "place is null.");
    Sys.assert(_level != null, "level is null.");
    Sys.assert(_curHp != null, "curHp is null.");
    Sys.assert(_maxHp != null, "maxHp is null.");
    Sys.assert(_curLuck != null, "curLuck is null.");
    Sys.assert(_maxLuck != null, "maxLuck is null.");
    Sys.assert(_class != null, "class is null.");
    Sys.assert(_deckName != null, "deckName is null.");
    Sys.assert(_rankName != null, "rankName is null.");
    Sys.assert(_ranking != null, "ranking is null.");
    Sys.assert(_gradeParent != null, "gradeParent is null.");
  }

  private void setLabels(string characterId, string name, string level, string curHp, string maxHp, string curLuck, string maxLuck, string deckName, string className, string place,
                         string primaryRankingName, string primaryRankingVal)
  {
    _charaName.text = name;
    _charaId.text = characterId;
    _place.text = place;
    _level.text = level;
    _curHp.text = curHp;
    _maxHp.text = maxHp;
    _curLuck.text = curLuck;
    _maxLuck.text = maxLuck;
    _deckName.text = deckName;
    _class.text = className;
    _rankName.text = primaryRankingName;
    _ranking.text = primaryRankingVal;
  }
}
