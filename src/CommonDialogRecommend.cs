/*
 * Dialog with a title and a scrolling list. One item prefab is instantiated for each order in the
 * param. Each item gets a callback that closes the dialog. After the items are added, the grid is
 * laid out and the scroll view is reset.
 */
using UnityEngine;
using System.Collections;

public class CommonDialogRecommend : AbstractDialog<CommonDialogRecommendParam>
{
    [SerializeField]
    UIScrollView _scrollView;

    [SerializeField]
    UIGrid _grid;

    [SerializeField]
    private GameObject _itemPrefab;

    [SerializeField]
    private UILabel _title;

    protected override IEnumerator initDialog()
    {
        Sys.assert(_scrollView != null, "Scrollview is null.");
        Sys.assert(_grid != null, "Grid is null.");
        Sys.assert(_itemPrefab != null, "item Prefab is null.");
        Sys.assert(_title != null, "title is null.");

        setLabel(_title, param.title);

        updateScrollObjList();

        yield break;
    }

    private void updateScrollObjList()
    {
        param.forEach((order) =>
        {
            GameObject go = (GameObject)GameObject.Instantiate(_itemPrefab);
            Sys.assert(go != null, "go is null.");
            var frame = go.GetComponent<CommonDialogRecommendItem>();
            frame.init(order, () =>
            {
                // Reports false without acting if the dialog is already closed, so a second item
                // tap does nothing.
                if (closed)
                {
                    return false;
                }
                close();
                return true;
            }, _scrollView, _grid.transform);
        });

        // The handler is set before Reposition so the scroll position resets after the new layout.
        _grid.onReposition = delegate ()
        {
            _scrollView.ResetPosition();
        };
        _grid.Reposition();
    }

    private void close()
    {
        // Passes no completion callback to the base close.
        base.close(null);
    }
}
