/// <summary>
/// 観覧を更新する.
/// </summary>
public class NetworkApiHeroDungeonPublicViewingUpdate : AbstractNetworkApiDungeon
{
	//
	// フィールド
	//
	
	/// <summary>
	/// 質問番号.
	/// </summary>
	private uint _questionNo;
	
	/// <summary>
	/// 選択肢番号.
	/// </summary>
	private uint _choiceNo;

	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/hero_dungeon/public_viewing_update"; }
	}

	/// <summary>
	/// QuestionNo
	/// </summary>
    public uint questionNo 
	{
		get {
			return _questionNo;
		}
		set {
			_questionNo = value;
		}
	}

	/// <summary>
	/// choiceNo
	/// </summary>
    public uint choiceNo 
	{
		get {
			return _choiceNo;
		}
		set {
			_choiceNo = value;
		}
	}

	/// リクエストのパラメータを作る.
	protected override NetworkRequest createRequest()
	{
		NetworkRequest request = base.createRequest();
		// Both numbers must be positive to be sent; if either is 0, both are left out and only the
		// base parameters are sent.
		if(0 < questionNo && 0 < _choiceNo)
		{
			request.setUrlParam("question_no", _questionNo);
			request.setUrlParam("choice_no", _choiceNo);
		}
		return request;
	}
}
