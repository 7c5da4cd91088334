/// <summary>
/// パラメータ
/// </summary>
public class NoticeDetailDialogParam : AbstractDialogParam {
	/// <summary>
	/// The news item the detail dialog shows; only the constructor sets it.
	/// </summary>
	private News _news;

	public NoticeDetailDialogParam(News news) {
		_news = news;
	}

	public News news{
		get{
			return _news;
		}
	}
}
