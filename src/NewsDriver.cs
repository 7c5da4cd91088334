/*
 * Holds news entries in a Hashtable keyed by uint newsId. Server responses are merged into it and
 * entries without a title are then pruned. The table is mirrored to and from local save as one
 * sub-dictionary per news id.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// サーバーセーブ、ローカルセーブ、ファイルセーブのどれかで扱うニュース情報を保持するドライバー
/// </summary>
[System.Serializable]
public class NewsDriver : AbstractDriver, ILocalSaveDriver, IServerSaveDriver {
	//================================================================================
	// Member
	//================================================================================
	private Hashtable								_newsList = new Hashtable();


	public 											NewsDriver() : base(AbstractDriver.DRIVER_TYPE.SERVER_SAVE, AbstractDriver.DRIVER_TYPE.LOCAL_SAVE) {;}

	//============================================================
	// 実装
	//------------------------------
	public string									saveKey { get { return "news"; } }

	//============================================================
	// データ取得
	//------------------------------
	public override List<AbstractData>				getDatas() {
		var ret = new List<AbstractData>();
		foreach(News news in _newsList.Values)
			ret.Add(news);
		return ret;
	}

	//============================================================
	// セーブ
	//------------------------------
	public void										updateFromServerSave(object response) {
		// A response that is not a List<object>, including null, leaves the table unchanged.
		var responses = (response as List<object>);
		if(responses == null)
			return;

		//データ更新
		foreach(Dictionary<string, object> news in responses) {
			// Each element is cast to a string-keyed dictionary, so an element of any other type
			// throws. An existing entry is updated in place; a new id first gets a fresh News.
			DataParser.parse<uint>(news, "newsId", (newsId) => {
				if(!_newsList.ContainsKey(newsId))
					_newsList.Add(newsId, new News(newsId));

				get(newsId).deserializeServerSave(news);
			});
		}

		//不必要なデータを取り除く
		var cloneHashtable = (_newsList.Clone() as Hashtable);
		_newsList.Clear();
		foreach(DictionaryEntry entry in cloneHashtable) {
			var news = (News)entry.Value;
			if(!string.IsNullOrEmpty(news.title))
				_newsList.Add(news.newsId, news);
		}
	}

	public IEnumerator								updateToLocalSave(System.Collections.Generic.Dictionary<string, object> datas) {
		// Clearing datas first makes the save hold exactly the current entries, each under its
		// newsId as decimal text.
		datas.Clear();
		foreach(DictionaryEntry entry in _newsList) {
			var news = (News)entry.Value;
			var data = new System.Collections.Generic.Dictionary<string, object>();

			news.serializeLocalSave(data);

			//メインデータに追加
			datas.Add(news.newsId.ToString(), data);
		}

		yield break;
	}

	public IEnumerator								updateFromLocalSave(System.Collections.Generic.Dictionary<string, object> datas) {
		//ローカルデータ更新
		foreach(var news in datas) {
			// Keys must parse as uint, which holds for keys written by updateToLocalSave; entries
			// loaded here are not pruned by title.
			var newsId = uint.Parse(news.Key);
			if(!_newsList.ContainsKey(newsId))
				_newsList.Add(newsId, new News(newsId));

			get(newsId).deserializeLocalSave(news.Value as System.Collections.Generic.Dictionary<string, object>);
		}

		yield break;
	}

	//============================================================
	// メソッド
	//------------------------------
	public News										get(uint newsId) {
		Sys.assert(_newsList.ContainsKey(newsId), "unknown newsId. " + newsId);
		return (News)_newsList[newsId];
	}

	public Dictionary<uint, News>					getAll() {
		return _newsList.ToDictionary<uint, News>();
	}
}
