 /*
  * Scroll-list cell that holds two row variants and shows one of them per bound item, chosen by
  * the Data's isExtra flag. Data pairs a News with that flag. Tapping the cell calls the callback
  * given to init with the bound News.
  */
 using System;
using UnityEngine;

public class NoticeListCell : AbstractScrollObject<NoticeListCell.Data>
{
	public class Data
	{
        private News _news;

        private bool _isExtra;

        public Data(News news, bool isExtra)
        {
            _news = news;

            _isExtra = isExtra;
        }

        public News news { get { return _news; } }

        public bool isExtra { get { return _isExtra; } }
    }

    [SerializeField] NoticeCell _extraCell = null;
    [SerializeField] NoticeCell _normalCell = null;

    /// <summary>
    /// Set by init; NoticeUICenterObject supplies NoticeUI.dispNoticeDetail, which returns false
    /// while a detail is already queued.
    /// </summary>
    Func<News, bool> _dispDetail;

    public void init(Func<News, bool> dispDetail)
    {
        _dispDetail = dispDetail;
    }

    public void onClick()
    {
        UIInteractionUtils.clickIconButtonProc(
        () =>
        {
            // The callback's bool result is returned to clickIconButtonProc.
            return _dispDetail(data.news);
        },
        null, null, SoundDef.SE_COMMON.BUTTON_TAP, SoundDef.SE_COMMON.CANCEL, SoundDef.SE_COMMON.CANCEL);
    }

    private void Awake()
    {
        Sys.assert(_extraCell != null, "extraCell is null.");
        Sys.assert(_normalCell != null, "normalCell is null.");

        // Uses the normal row's drag-scroll component until updateView picks the visible variant.
        _dragScrollView = _normalCell.dragScrollview;
    }

    protected override void updateView()
    {
        var isExtra = data.isExtra;

        _extraCell.gameObject.SetActive(isExtra);
        _normalCell.gameObject.SetActive(!isExtra);
        
        // Drag input follows the visible row, because the hidden variant's component is replaced
        // here.
        var cell = (isExtra) ? _extraCell : _normalCell;
        _dragScrollView = cell.dragScrollview;
        cell.updateView(data.news);
    }

    protected override void resetView()
    {
        base.resetView();

        // Both variants are hidden, so a reset cell shows nothing until it is bound again.
        _extraCell.gameObject.SetActive(false);
        _normalCell.gameObject.SetActive(false);
    }
}
