/*
 * Holds the widgets of one item character entry. It exposes the name and level labels as string
 * properties that read and write the label text directly. The face and grade widgets are only
 * checked for presence in Start; nothing here sets them.
 */
using UnityEngine;

/// <summary>
/// アイテムキャラ表示用スクロールオブジェクト.
/// </summary>
public class ScrollItemCharacter : MonoBehaviour
{
    /*************************************************************************/
    /* [NOTICE] >> Prefabの設定に合わせること                                  */
    /*************************************************************************/
    /*************************************************************************/
    /* Fields [SerializeField]                                                */
    /*************************************************************************/
    [SerializeField]
    private UISprite _face;
    [SerializeField]
    private UILabel _name;
    [SerializeField]
    private UILabel _level;
    [SerializeField]
    private UILabel _grade; //限界突破状態表示用
    
    /// <summary>
    /// キャラ名
    /// </summary>
    public string characterName 
    {
        get
        {
            // No separate field backs these properties; the label text itself is the stored value.
            return _name.text; 
        }
        set
        {
            _name.text =value;
        }
    }  
    /// <summary>
    /// レベル
    /// </summary>
    public string level 
    {
        get
        {
            return _level.text; 
        }
        set
        {
            _level.text =value;
        }
    }  

    /// <summary>
    /// 初期化
    /// </summary>
    private void Start()
    {
        Sys.assert(_face != null, "face is null.");
        Sys.assert(_name != null, "name is null.");
        Sys.assert(_level != null, "level is null.");
        Sys.assert(_grade != null, "grade is null.");
    }
}
