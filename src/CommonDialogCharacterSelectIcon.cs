/*
 * One slot in the character-select list. init parents the slot under the grid, stores its id and
 * click handler, and, for an enabled character, requests the avatar texture and places the
 * class-grade prefab. updateStatus fills the id, name, level, HP, luck and deck labels. A disabled
 * character gets a blank id and locale "none" text in the other labels. A tap forwards this icon
 * to the stored predicate.
 */
using UnityEngine;
using System;

public class CommonDialogCharacterSelectIcon : MonoBehaviour
{
    [SerializeField]
    private UILabel _labelCharacterId;

    [SerializeField]
    private UISprite _frame;

    [SerializeField]
    private UIButtonCustom _button;

    [SerializeField]
    private UITexture _charaIcon;

    [SerializeField]
    private UILabel _name;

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

    [SerializeField]
    private UILabel _deckName;

    [SerializeField]
    private uint _characterId;
    /// <summary>
    /// Assigned by init. The owning list passes the slot index here.
    /// </summary>
    public uint characterId { get { return _characterId; } }

    [SerializeField]
    private GameObject _gradeParent;

    [SerializeField]
    private RankingGradeIcon.DISP_TYPE _dispType;

    //キャラクタータップ時の挙動
    Predicate<CommonDialogCharacterSelectIcon> _onClickCharacterIcon = null;

    /// <summary>
    /// Write-only; it only forwards to the button's selected state.
    /// </summary>
    public bool selected
    {
        set
        {
            _button.selected = value;
        }
    }

    public Texture charaIcon
    {
        get
        {
            return _charaIcon.mainTexture;
        }
    }

    public void init(GameObject parent, uint characterId, Predicate<CommonDialogCharacterSelectIcon> onClickCharacterIcon, Action<CommonDialogCharacterSelectIcon> onInit)
    {
        // The local transform is kept through reparenting, and the scale is then forced to one.
        transform.SetParentKeepingLocalWithoutLayer(parent.transform);
        transform.localScale = Vector3.one;
        _characterId = characterId;
        var character = SingletonBase<DataManager>.getInstance().player.getMine().getPlayerCharacter(characterId);
        _onClickCharacterIcon = onClickCharacterIcon;
        selected = false;
        // For a disabled character no texture or grade is set, and onInit is never called.
        if (character.enabled)
        {
            AvatarIconManager avatarIconManager = SingletonBaseWithGameObject<AvatarIconManager>.getInstance();
            avatarIconManager.create(character, (texture) =>
            {
                setTexture(texture);
                // onInit runs only once the texture has arrived and been applied.
                if (onInit != null)
                {
                    onInit(this);
                }
            });
            UIClassGrade.setGradePrefab(_gradeParent.transform, character.avatar.classInfo.grade, _dispType);
        }
    }

    //　アイコン押下時の挙動
    public void onClickIcon()
    {
        UIInteractionUtils.clickIconButtonProc( () =>
        {
            // Without a handler the tap reports false.
            if (_onClickCharacterIcon == null) return false;
            return _onClickCharacterIcon(this);
        });
    }

    //　ステータスアイコンの状態更新
    public void updateStatus()
    {
        var msgMaster = SingletonBase<DataManager>.getInstance().masterLocale;

        var character = SingletonBase<DataManager>.getInstance().player.getMine().getPlayerCharacter(characterId);
        bool enabled = character.enabled;
        string none = msgMaster.get(LocaleDef.COMMON.none).msg;
        if (enabled)
        {
            setLabels(
                character.dispCharaId.ToString(),
                character.name,
                character.level.ToString(),
                character.hp.ToString(),
                character.hpMax.ToString(),
                character.luck.ToString(),
                character.luckMax.ToString(),
                character.curDeck.name);
        }
        else
        {
            // The id label is blank and every other label shows the locale "none" text.
            setLabels(string.Empty, none, none, none, none, none, none, none);
        }
    }

    #region Mono Methods
    
    private void Start()
    {
        Sys.assert(_labelCharacterId != null, "labelCharacterId is null.");
        Sys.assert(_frame != null, "frame is null.");
        Sys.assert(_button != null, "button is null.");
        Sys.assert(_charaIcon != null, "charaIcon is null.");
        Sys.assert(_name != null, "name is null.");
        Sys.assert(_level != null, "level is null.");
        Sys.assert(_curHp != null, "curHp is null.");
        Sys.assert(_maxHp != null, "maxHp is null.");
        Sys.assert(_curLuck != null, "curLuck is null.");
        Sys.assert(_maxLuck != null, "maxLuck is null.");
        Sys.assert(_deckName != null, "deckName is null.");
        Sys.assert(_gradeParent != null, "gradeParent is null.");
    }
    #endregion

    #region Private Methods

    private void setTexture(Texture texture)
    {
        _charaIcon.mainTexture = texture;
    }

    private void setLabels(
        string characterId,
        string name,
        string level,
        string curHp,
        string maxHp,
        string curLuck,
        string maxLuck,
        string deckName
    )
    {
        _labelCharacterId.text = characterId;
        _name.text = name;
        _level.text = level;
        _curHp.text = curHp;
        _maxHp.text = maxHp;
        _curLuck.text = curLuck;
        _maxLuck.text = maxLuck;
        _deckName.text = deckName;
    }
    #endregion  
}
