/*
 * List cell that shows one selectable item (an avatar part, a personality or a colour) with a
 * title, and forwards a click to the callback registered for that kind. Each setData overload
 * records the item and callback, sets _callbackType, and nulls the other two item and callback
 * pairs, so only one kind is live at a time. onClick dispatches on _callbackType.
 */
using System;
using UnityEngine;

public class PartsCell : MonoBehaviour
{
    //===============================
    //	定義系
    //===============================
    private enum CALLBACK_TYPE
    {
        AVATAR,
        PERSONALITY,
        COLOR,
    }

    //===============================
    //	変数系
    //===============================
    // コールバック
    Action<PartsCell> _clickCallback = null;
    public Action<PartsCell> clickCallback
    {
        get { return this._clickCallback; }
        set { this._clickCallback = value; }
    }

    // コールバックタイプ
    private CALLBACK_TYPE _callbackType = CALLBACK_TYPE.AVATAR;

    // アイコン
    [SerializeField]
    private UISprite _icon = null;

    // タイトル名
    [SerializeField]
    private UILabel _title = null;

    // 装備系のデータ達
    private AbstractMasterAvatar _avatar = null;
    private MasterPersonality _personal = null;
    private AbstractMasterAvatarColor _color = null;

    // クリック時のコールバック
    private System.Action<AbstractMasterAvatar> _onClick;
    private System.Action<MasterPersonality> _onClickPersonal;
    private System.Action<AbstractMasterAvatarColor> _onClickColor;

    //===============================
    //	処理系
    //===============================

    public void init()
    {
        // Only checks the serialized icon and title links.
        Sys.assert(this._icon != null, "Icon is none.");
        Sys.assert(this._title != null, "Title is none.");
    }


    /// <summary>
    /// 全てのパーツはこれを行う
    /// </summary>
    public void onClick()
    {
        // Hands UIInteractionUtils.clickIconButtonProc two lambdas: a condition built from the
        // stored callbacks, and the dispatch below.
        UIInteractionUtils.clickIconButtonProc(() =>
        {
            return (this._onClickPersonal != null) && (this._onClick != null) && (this._onClickColor != null);
        }, () =>
        {
            // Each branch passes the item stored with that kind; the default branch only asserts
            // and calls nothing.
            switch (this._callbackType)
            {
                case CALLBACK_TYPE.AVATAR:
                    Sys.assert(this._onClick != null, "Click Call Back is none.");
                    this._onClick(this._avatar);
                    break;
                case CALLBACK_TYPE.PERSONALITY:
                    Sys.assert(this._onClickPersonal != null, "Personal Click Call Back is none.");
                    this._onClickPersonal(this._personal);
                    break;
                case CALLBACK_TYPE.COLOR:
                    Sys.assert(this._onClickColor != null, " Color Click Call Back is none.");
                    this._onClickColor(this._color);
                    break;
                default:
                    Sys.assert(this._onClick != null, "unknown Callback Type.");
                    break;
            }
        });
    }


    public void setData(AbstractMasterAvatar avatar, System.Action<AbstractMasterAvatar> onClick)
    {
        this._avatar = avatar;
        // avatar must be non-null, since its name is read at once; the title label must also be
        // assigned.
        this._title.text = this._avatar.name;

        this._onClick = onClick;
        this._callbackType = CALLBACK_TYPE.AVATAR;
        // Clearing the other pairs keeps a reused cell from firing a callback left over from
        // earlier data.
        this._onClickPersonal = null;
        this._personal = null;
        this._onClickColor = null;
        this._color = null;
    }


    public void setData(MasterPersonality personal, System.Action<MasterPersonality> onClick)
    {
        this._personal = personal;
        this._title.text = this._personal.name;

        this._onClickPersonal = onClick;
        this._callbackType = CALLBACK_TYPE.PERSONALITY;
        this._onClick = null;
        this._avatar = null;
        this._onClickColor = null;
        this._color = null;
    }

    public void setData(AbstractMasterAvatarColor color, System.Action<AbstractMasterAvatarColor> onClick)
    {
        this._color = color;
        // Same pattern as the other overloads: title from the item's name, then the cell switches
        // to COLOR.
        this._title.text = this._color.name;

        this._onClickColor = onClick;
        this._callbackType = CALLBACK_TYPE.COLOR;
        this._onClick = null;
        this._avatar = null;
        this._onClickPersonal = null;
        this._personal = null;
    }
}
