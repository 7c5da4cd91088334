using System.Collections.Generic;

/// <summary>
/// システムデータ.
/// </summary>
public class SystemData : AbstractData, IServerSaveData
{

	/// <summary> サーバーリソースバージョン. </summary>
	private int _svrResVer = -1;

	/// <summary> CRC32 値. </summary>
	private uint _svrResCrc = 0;

	/// <summary> レビューフラグ（true のときレビュー中）. </summary>
	private bool _inReview = true;

	/// <summary> SmartBeat 機能の有効・無効フラグ（true のとき有効）. </summary>
	private bool _isEnableSB = false;

	/// <summary> 招待機能の有効・無効フラグ（true のとき有効）. </summary>
	private bool _isEnableInvite = false;

	/// <summary> SCode機能の有効・無効フラグ（true のとき有効）. </summary>
	private bool _isEnableSCode = false;

	/// <summary> 課金機能の有効・無効フラグ（true のとき有効）. </summary>
	private bool _isEnableBilling = true;

	/// <summary> サービス終了判定（true のとき終了）. </summary>
	private bool _isEndService = true;


	/// <summary> プロパティ：svrResVer. </summary>
	public int svrResVer { get { return _svrResVer; } }

	/// <summary> プロパティ：svrResCrc. </summary>
	public uint svrResCrc { get { return _svrResCrc; } }

	/// <summary> プロパティ：inReview. </summary>
	public bool inReview { get { return _inReview; } }

	/// <summary> プロパティ：isEnableSB. </summary>
	public bool isEnableSB { get { return _isEnableSB; } }

	/// <summary> プロパティ：isEnableInvite. </summary>
	public bool isEnableInvite { get { return _isEnableInvite; } }

	/// <summary> プロパティ：isEnableSCode. </summary>
	public bool isEnableSCode { get { return _isEnableSCode; } }

	/// <summary> プロパティ：isEnableBilling. </summary>
	public bool isEnableBilling { get { return _isEnableBilling; } }

	/// <summary> プロパティ：isEndService. </summary>
	public bool isEndService { get { return _isEndService; } }

	/// <summary>
	/// Until deserializeServerHeader runs, the defaults hold: revision -1, inReview true, billing
	/// enabled, and service ended true.
	/// </summary>
	public SystemData()
	{
	}

	// server -> native : セーブデータデシリアライズ
	public void deserializeServerSave(Dictionary<string, object> data)
	{
		// Each key found overwrites a static NetworkConfig root for the whole process. If a key is
		// absent, the current root is left as it is.
		DataParser.parse<string>(data, "rewriteUrl",
			(string rewriteUrl) => { NetworkConfig.URL_ROOT = rewriteUrl; }
			);
		DataParser.parse<string>(data, "rewriteUrlCdn",
			(string rewriteUrlCdn) => { NetworkConfig.URL_CDN_ROOT = rewriteUrlCdn; }
			);
		DataParser.parse<string>(data, "rewriteUrlBridge",
			(string rewriteUrlBridge) => { NetworkConfig.URL_BRIDGE_ROOT = rewriteUrlBridge; }
			);
	}

	// server -> native : ヘッダーデシリアライズ
	public void deserializeServerHeader(Dictionary<string, object> header)
	{
		// リソースバージョン.
		DataParser.parse<int>(header, "revision",
			(int revision) => { _svrResVer = revision; }
			);
		// CRC32 値.
		DataParser.parse<uint>(header, "checkSum",
			(uint checkSum) => { _svrResCrc = checkSum; }
			);
		// レビューフラグ（true のときレビュー中）
		DataParser.parse<bool>(header, "inReview",
			(bool flg) => { _inReview = flg; }
			);
		// SmartBeat 機能の有効・無効フラグ（true のとき有効）
		DataParser.parse<bool>(header, "isEnableSmartBeat",
			(bool flg) => { _isEnableSB = flg; }
			);
		// 招待機能の有効・無効フラグ（true のとき有効）
		DataParser.parse<bool>(header, "isEnableInvite",
			(bool flg) => { _isEnableInvite = flg; }
			);
		// SCode機能の有効・無効フラグ（true のとき有効）
		DataParser.parse<bool>(header, "isEnableSCode",
			(bool flg) => { _isEnableSCode = flg; }
			);
		// 課金機能の有効・無効フラグ（true のとき有効）
		DataParser.parse<bool>(header, "isEnableBilling",
			(bool flg) => { _isEnableBilling = flg; }
			);
		// サービス終了判定（true のとき終了）
		DataParser.parse<bool>(header, "isEndService",
			(bool flg) => { _isEndService = flg; }
			);

	}
}
