/*
 * Fills a vertical scroll view with one cell per non-null entry in param.datas. For each entry it
 * asks the avatar icon manager for that character's texture. Each arriving texture is stored on
 * the cell data, and the view is repositioned. Icon taps inside a cell add info-dialog tasks to a
 * task queue that Update runs, so only one tap's tasks are queued at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RankersActionResultScrollviewDialog : AbstractDialog<RankersActionResultScrollviewDialogParam>
{
    [SerializeField]
    private SavingObjectScrollView _scrollview;

    [SerializeField]
    private RankersActionResultScrollviewDialogCell _cellPrefab;

    [SerializeField]
    private int _cellCount;

    [SerializeField]
    private Vector2 _offset = Vector2.zero;

    //!	タスクキュー.
    private TaskQueue _taskQ = new TaskQueue();

    //!	ダイアログ初期化.
    protected override IEnumerator initDialog()
    {
        Sys.assert(_scrollview != null, "scrollview is null.");
        Sys.assert(_cellPrefab != null, "cellPrefab is null.");

        _scrollview.init<RankersActionResultScrollviewDialogCell.Data, RankersActionResultScrollviewDialogCell>(
            _cellPrefab.gameObject, 
            (uint)_cellCount, 
            1, 
            UIScrollView.Movement.Vertical, 
            (RankersActionResultScrollviewDialogCell cell, int i) => {
                cell.init(
                    (TempItemCell tempItemCell) => {
                        return new FoundTreasureIcon.Callbacks
                        (
                            null,
                            (FoundTreasureIcon icon) => 
                            {
                                // A tap is refused with false while earlier info-dialog tasks are
                                // still queued.
                                if (!_taskQ.isEmpty)
                                {
                                    return false;
                                }
                                return tempItemCell.addDispInfoDialogTasks(_taskQ, icon);
                            },
                            null
                        );
                    }
                );
            },
            true
        );

        var im = SingletonBaseWithGameObject<AvatarIconManager>.getInstance();

        param.datas.ForEach((RankersActionResultScrollviewDialogCell.Data data) => 
        {
            // Null entries are skipped and get no row and no icon request.
            if (data == null) { return; }

            _scrollview.addData<RankersActionResultScrollviewDialogCell.Data>(data, _offset);
            
            im.create(data.character, (Texture tex) => 
            {
                // The icon can arrive after the dialog has closed. In that case the data and
                // scroll view are left untouched.
                if (closed)
                {
                    return;
                }
                
                data.setCharaIcon(tex);
                // Repositioning after setCharaIcon gives cells a chance to redraw. A cell whose
                // texture is still null always reports that it needs an update.
                _scrollview.reposition(); 
            });
        });

        _scrollview.resetPosition();
        _scrollview.reposition();

        yield break;
    }

    private void Update()
    {
        _taskQ.execute();
    }

    protected override void onEnd()
    {
        base.onEnd();
        _taskQ.end();
    }
}
