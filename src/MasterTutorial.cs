/*
 * One tutorial master row: the constructor stores the ID, and deserializeMaster parses timing,
 * action, skip flag and up to three action values from a CSV header and data row.
 */
using System;


/// <summary>
/// チュートリアルマスタ
/// </summary>
public class MasterTutorial : AbstractData, IMasterData
{
	// 無効な ID
	public const uint INVALID_TUTORIAL_ID = 0;

	// actの値の最大数.
	private const int ACT_VALUES_MAX_COUNT = 3;
	// Bit Up
	private const string BIT_UP = "True";

	/// <summary> id ID </summary>
	private uint _id;
	/// <summary> タイミング </summary>
	private NewTutorialDef.TIMING _timing;
	/// <summary> アクション </summary>
	private NewTutorialDef.ACTION _action;
	/// <summary> スキップを有効にするか </summary>
	private bool _enableSkip;
	/// <summary> 値 </summary>
	private string[] _actValues = new string[ACT_VALUES_MAX_COUNT];


	public MasterTutorial(uint id)
	{
		_id = id;
	}

	public uint id						{ get { return _id; }}
	public NewTutorialDef.TIMING timing	{ get { return _timing; }}
	public NewTutorialDef.ACTION action	{ get { return _action; }}
	public string[] actValues			{ get { return _actValues; }}
	public bool enableSkip				{ get { return _enableSkip; }}

	/// <summary>
	/// マスタのデシリアライズ処理
	/// </summary>
	/// <param name="header">ヘッダー行</param>
	/// <param name="data">データ行</param>
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		
		// A blank timing cell becomes NONE; otherwise Enum.Parse throws on an unknown name.
		HeaderCSVObj.find(header, data, "timing", (string t) =>
		{
			if (string.IsNullOrEmpty(t))
			{
				this._timing = NewTutorialDef.TIMING.NONE;
			}
			else
			{
				this._timing = (NewTutorialDef.TIMING)Enum.Parse(typeof(NewTutorialDef.TIMING), t);
			}
		});
		
		HeaderCSVObj.find(header, data, "action", (string a) =>
		{
		this._action = (NewTutorialDef.ACTION)Enum.Parse(typeof(NewTutorialDef.ACTION), a);
		});

		// スキップ有効化.
		HeaderCSVObj.find(header, data, "enableSkip", (string v) =>
		{
			// Only the exact, case-sensitive text "True" turns skipping on; "true", "False" or
			// anything else leaves the default false.
			if(v.Equals(BIT_UP))
			{
				_enableSkip = true;
			}
		});

		for (int i = 0; i < ACT_VALUES_MAX_COUNT; i++)
		{
			// Reads columns value0 to value2; indexing is right only if find runs the callback
			// before the loop advances, since every lambda shares the one loop variable i.
			HeaderCSVObj.find(header, data, "value" + i, (string v) =>
			{
				_actValues[i] = v;
			});
		}
	}
}
