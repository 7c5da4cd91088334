/*
 * Draws one notice row: a category icon, the start date as month and day, the title, and a NEW
 * marker shown only while the notice is unread.
 */
using UnityEngine;

public class NoticeCell : MonoBehaviour
{
    [SerializeField] UIDragScrollView _dragScrollView = null;

    [SerializeField] UISprite _categry = null;
    [SerializeField] TweenersPlayer _newPlayer = null;
    [SerializeField] UILabel _date = null;
    [SerializeField] UILabel _title = null;

    /// <summary>
    /// Exposed so the list cell can take the drag-scroll component of whichever row variant is
    /// visible.
    /// </summary>
    public UIDragScrollView dragScrollview { get { return _dragScrollView; } }

    public virtual void updateView(News news)
    {
        // The category id is looked up in NoticeUI.CATEGORY_SPRITES; a Hashtable returns null for
        // a missing key, so an unlisted category sets a null sprite name.
        _categry.spriteName = (string)NoticeUI.CATEGORY_SPRITES[news.categoryId];
        _date.text = UIFormat.formatMonthDay(news.startTime);
        _title.text = news.title;
        _newPlayer.gameObject.SetActive(!news.isRead);			// 既読の場合、ダウンロードしていてもNEWは非表示
    }

    protected virtual void Start()
    {
        Sys.assert(_categry != null, "category is null.");
        Sys.assert(_newPlayer != null, "newPlayer is null.");
        Sys.assert(_date != null, "date is null.");
        Sys.assert(_title != null, "title is null.");
    }
}
