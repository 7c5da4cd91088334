/*
 * Fills the notice detail dialog from param.news: the category sprite looked up by categoryId in
 * NoticeUI.CATEGORY_SPRITES, the title, the formatted start time and the message.
 */
using System.Collections;
using UnityEngine;

public class NoticeDetailDialog : AbstractDialog<NoticeDetailDialogParam> {
	[SerializeField]
	private UISprite _category = null;

	[SerializeField]
	private UILabel _title = null;

	[SerializeField]
	private UILabel _date = null;

	[SerializeField]
	private UILabel _content = null;

	protected override IEnumerator initDialog() {
		Sys.assert(_category != null, "category is null.");
		Sys.assert(_title != null, "title is null.");
		Sys.assert(_date != null, "date is null.");
		Sys.assert(_content != null, "content is null.");

		News news = param.news;
		_category.spriteName = (string)NoticeUI.CATEGORY_SPRITES[news.categoryId];
		_title.text = news.title;
		_date.text = UIFormat.formatYearMonthDayTime(news.startTime);
		_content.text = news.message;

		yield break;
	}
}
