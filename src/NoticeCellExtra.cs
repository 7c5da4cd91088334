/*
 * Row variant for extra notices that draws the normal row, then fills a subtitle label with a
 * fixed localized string.
 */
using UnityEngine;


public class NoticeCellExtra : NoticeCell
{
    [SerializeField] UILabel _extraSubTitle = null;

    public override void updateView(News news)
    {
        base.updateView(news);

        var dataMng = DataManager.getInstance();
        // The subtitle is the same locale text for every notice and is not taken from the News.
        _extraSubTitle.text = dataMng.masterLocale.get(LocaleDef.NOTICE.EXTRA_NOTICE_SUBTITLE).msg;
    }

    protected override void Start()
    {
        base.Start();

        Sys.assert(_extraSubTitle != null, "extraSubTitle is null.");
    }
}
