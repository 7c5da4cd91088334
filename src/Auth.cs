/*
 * Holds a player's authentication and account values received from the server, plus four
 * 32-character key strings and two 32-entry integer tables. Each key and table is stored one
 * element per holder (AuthCryptKey0 through AuthCryptKey31, and likewise for the others). Each is
 * rebuilt into a new string or array every time its property is read. The constructor fills the
 * UUID key, the auth key and the auth table; deserializeServerSave then copies server values into
 * fields, passes the shared table and local-save key through their setters, and refreshes the
 * nested DepositDetail and SupportParam objects in place. setNativeSessionId and setSharedCryptKey
 * are public setters for values that deserializeServerSave does not read from the data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
//********************************************************************************
// Auth
//-- - --  -- - -
// 認証情報
//********************************************************************************
public class Auth : AbstractData, IServerSaveData {
	//--------------------------------------------------------------------------------
	//  定数.
	//--------------------------------------------------------------------------------
	public const int CRYPT_KEY_LENGTH = 32;			// 認証や共有鍵の長さ.
	/// <summary>
	/// Both constants must stay equal to the 32 holders that the unrolled setters and getters
	/// touch. If either were raised to 33, a 33-element input would pass the length assert, but
	/// element 32 would never be stored and the getters would still return 32 elements.
	/// </summary>
	public const int PACK_REPLACE_TABLE_SIZE = 32;	// 認証や共有鍵の文字置き換えテーブルの長さ.
    //--------------------------------------------------------------------------------
    public Auth()
    {
        // The constructor fills only the UUID key, the auth key and the auth table. The shared
        // key, the shared table and the local-save key are left untouched until setSharedCryptKey,
        // setSharedPackReplaceTable or deserializeServerSave writes them.
        setUuidCryptKey      ("REPLACE_WITH_32_CHAR_UUID_KEY___");
		// Each call asserts a non-null string of exactly CRYPT_KEY_LENGTH characters before
		// copying.
		setAuthCryptKey      ("REPLACE_WITH_32_CHAR_AUTH_KEY___");
		// Entry i of this 32-int array is stored in AuthPackReplaceTable{i}.idx and comes back at
		// the same position from authPackReplaceTable.
		setAuthPackReplaceTable(new int[] {
			0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15,
			16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31,
		});
    }
    //--------------------------------------------------------------------------------
    //	 DepositDetail.
    //--------------------------------------------------------------------------------
	public class DepositDetail {
		/// <summary>
		/// Three unsigned counters read from the server's depositDetail object; they start at zero,
		/// and one instance is reused by Auth for its whole lifetime.
		/// </summary>
		uint _total = 0;
		uint _paid = 0;
		uint _free = 0;
		//--------------------------------------------------------------------------------
		// Getter.
		public uint total { get { return _total; } }
		public uint paid  { get { return _paid; } }
		public uint free  { get { return _free; } }
		//--------------------------------------------------------------------------------
		// サーバセーブデータのデシリアライズ.
		public void deserializeServerSave(Dictionary<string, object> data) {
			// Each key is given to DataParser.parse with a delegate that writes the matching
			// field, so total, paid and free are set independently; nothing here derives one from
			// the others or checks that they add up.
			DataParser.parse(data, "total", delegate(uint total) { _total = total; });
			DataParser.parse(data, "paid",  delegate(uint paid)  { _paid  = paid;  });
			DataParser.parse(data, "free",  delegate(uint free)  { _free  = free;  });
		}
	}
    //--------------------------------------------------------------------------------
    //	 SupportParam.
    //--------------------------------------------------------------------------------
	public class SupportParam {
		/// <summary>
		/// Three strings read from the server's supportParam object, starting as null.
		/// </summary>
		string _url     = null;
		string _tagName = null;
		string _k       = null;
		//--------------------------------------------------------------------------------
		// Getter.
		public string url     { get { return _url;     } }
		public string tagName { get { return _tagName; } }
		public string k       { get { return _k;       } }
		//--------------------------------------------------------------------------------
		// サーバセーブデータのデシリアライズ.
		public void deserializeServerSave(Dictionary<string, object> data) {
			// Same pattern as DepositDetail: each key's delegate overwrites one field, so a later
			// call replaces only the values its data yields.
			DataParser.parse(data, "url",     delegate(string url)     { _url     = url;     });
			DataParser.parse(data, "tagName", delegate(string tagName) { _tagName = tagName; });
			DataParser.parse(data, "k",       delegate(string k)       { _k       = k;       });
		}
	}
	//--------------------------------------------------------------------------------
	// ネイティブAPI認証文字列.
	//--------------------------------------------------------------------------------
	string _nativeToken = null;
	/// <summary>
	/// Filled from the "nativeToken" server key by deserializeServerSave.
	/// </summary>
	public string nativeToken { get { return _nativeToken; } }
	//--------------------------------------------------------------------------------
	// ネイティブセッションID.
	//--------------------------------------------------------------------------------
	string _nativeSessionId = null;
	/// <summary>
	/// Not part of the server data; it is set through setNativeSessionId, which asserts the value
	/// is non-null.
	/// </summary>
	public string nativeSessionId { get { return _nativeSessionId; } }
    //--------------------------------------------------------------------------------
    // アプリセッションID.
    //--------------------------------------------------------------------------------
    string _appSessionId = null; 
	/// <summary>
	/// Filled from the server key "sessionId", not from a key named "appSessionId", so a search for
	/// the property name will not find its source key.
	/// </summary>
	public string appSessionId { get { return _appSessionId; } }
	//--------------------------------------------------------------------------------
	// フレンド招待コード.
	//--------------------------------------------------------------------------------
	string _inviteCode = null;
	public string inviteCode { get { return _inviteCode; } }
	//--------------------------------------------------------------------------------
	// フレンド招待コード使用数.
	//--------------------------------------------------------------------------------
	uint _inviteCount = 0;
	/// <summary>
	/// Unsigned and set independently of inviteCountMax; nothing here keeps inviteCount at or below
	/// the maximum.
	/// </summary>
	public uint inviteCount { get { return _inviteCount; } }
	//--------------------------------------------------------------------------------
	// フレンド招待コード使用数上限.
	//--------------------------------------------------------------------------------
	uint _inviteCountMax = 0;
	/// <summary>
	/// Filled from "inviteCountMax" in deserializeServerSave and starts at zero.
	/// </summary>
	public uint inviteCountMax { get { return _inviteCountMax; } }
	//--------------------------------------------------------------------------------
	// 新規登録URL.
	//--------------------------------------------------------------------------------
	string _registerUrl = null;
	/// <summary>
	/// registerUrl, updateLoginUrl and customUrl are plain copies of the server strings of the same
	/// names, with no validation.
	/// </summary>
	public string registerUrl { get { return _registerUrl; } }
    //--------------------------------------------------------------------------------
    // アカウント引き継ぎURL.
    //--------------------------------------------------------------------------------
    string _updateLoginUrl = null;
	public string updateLoginUrl { get { return _updateLoginUrl; } }
	//--------------------------------------------------------------------------------
	// カスタムURL.
	//--------------------------------------------------------------------------------
	string _customUrl = null;
	public string customUrl { get { return _customUrl; } }
	//--------------------------------------------------------------------------------
	// サポートHTML.
	//--------------------------------------------------------------------------------
	string _closeSupportHtml = null;
	/// <summary>
	/// Stored exactly as received from the "closeSupportHtml" key.
	/// </summary>
	public string closeSupportHtml { get { return _closeSupportHtml; } }
    //--------------------------------------------------------------------------------
    // 認証送受信暗号文字列.
    //--------------------------------------------------------------------------------
    public string authCryptKey { 
		get {
			// The expression starts from a string literal so that every + is string concatenation.
			// Without it, the first char + char would add the character codes as integers. The
			// result has 32 characters in holder order, AuthCryptKey0 first, and a new string is
			// built on every read.
			return "" + 
                AuthCryptKey0.c  + AuthCryptKey1.c  + AuthCryptKey2.c  + AuthCryptKey3.c  +
                AuthCryptKey4.c  + AuthCryptKey5.c  + AuthCryptKey6.c  + AuthCryptKey7.c  +
                AuthCryptKey8.c  + AuthCryptKey9.c  + AuthCryptKey10.c + AuthCryptKey11.c +
                AuthCryptKey12.c + AuthCryptKey13.c + AuthCryptKey14.c + AuthCryptKey15.c +
                AuthCryptKey16.c + AuthCryptKey17.c + AuthCryptKey18.c + AuthCryptKey19.c +
                AuthCryptKey20.c + AuthCryptKey21.c + AuthCryptKey22.c + AuthCryptKey23.c +
                AuthCryptKey24.c + AuthCryptKey25.c + AuthCryptKey26.c + AuthCryptKey27.c +
                AuthCryptKey28.c + AuthCryptKey29.c + AuthCryptKey30.c + AuthCryptKey31.c;
		}
	}
	//--------------------------------------------------------------------------------
	// アプリ共通送受信暗号化文字列.
	//--------------------------------------------------------------------------------
	public string sharedCryptKey { 
		get {
			// Built the same way; its holders are written by setSharedCryptKey, which the
			// constructor does not call, so they must be set before this key is relied on.
			return "" + 
                SharedCryptKey0.c  + SharedCryptKey1.c  + SharedCryptKey2.c  + SharedCryptKey3.c  +
                SharedCryptKey4.c  + SharedCryptKey5.c  + SharedCryptKey6.c  + SharedCryptKey7.c  +
                SharedCryptKey8.c  + SharedCryptKey9.c  + SharedCryptKey10.c + SharedCryptKey11.c +
                SharedCryptKey12.c + SharedCryptKey13.c + SharedCryptKey14.c + SharedCryptKey15.c +
                SharedCryptKey16.c + SharedCryptKey17.c + SharedCryptKey18.c + SharedCryptKey19.c +
                SharedCryptKey20.c + SharedCryptKey21.c + SharedCryptKey22.c + SharedCryptKey23.c +
                SharedCryptKey24.c + SharedCryptKey25.c + SharedCryptKey26.c + SharedCryptKey27.c +
                SharedCryptKey28.c + SharedCryptKey29.c + SharedCryptKey30.c + SharedCryptKey31.c;
		}
	}
	//--------------------------------------------------------------------------------
	// UUID暗号化文字列.
	//--------------------------------------------------------------------------------
	public string uuidCryptKey {
		get {
			// Built the same way from holders that the constructor fills through setUuidCryptKey,
			// so it is usable right after construction.
			return "" + 
                UuidCryptKey0.c  + UuidCryptKey1.c  + UuidCryptKey2.c  + UuidCryptKey3.c  +
                UuidCryptKey4.c  + UuidCryptKey5.c  + UuidCryptKey6.c  + UuidCryptKey7.c  +
                UuidCryptKey8.c  + UuidCryptKey9.c  + UuidCryptKey10.c + UuidCryptKey11.c +
                UuidCryptKey12.c + UuidCryptKey13.c + UuidCryptKey14.c + UuidCryptKey15.c +
                UuidCryptKey16.c + UuidCryptKey17.c + UuidCryptKey18.c + UuidCryptKey19.c +
                UuidCryptKey20.c + UuidCryptKey21.c + UuidCryptKey22.c + UuidCryptKey23.c +
                UuidCryptKey24.c + UuidCryptKey25.c + UuidCryptKey26.c + UuidCryptKey27.c +
                UuidCryptKey28.c + UuidCryptKey29.c + UuidCryptKey30.c + UuidCryptKey31.c;
		}
	}
	//--------------------------------------------------------------------------------
	// 端末内セーブ暗号化文字列.
	//--------------------------------------------------------------------------------
	public string localSaveCryptKey {
		get {
			// Built the same way; the holders are written by setLocalSaveCryptKey when
			// deserializeServerSave meets the "localSaveCryptKey" key.
			return "" + 
                LocalSaveCryptKey0.c  + LocalSaveCryptKey1.c  + LocalSaveCryptKey2.c  + LocalSaveCryptKey3.c  +
                LocalSaveCryptKey4.c  + LocalSaveCryptKey5.c  + LocalSaveCryptKey6.c  + LocalSaveCryptKey7.c  +
                LocalSaveCryptKey8.c  + LocalSaveCryptKey9.c  + LocalSaveCryptKey10.c + LocalSaveCryptKey11.c +
                LocalSaveCryptKey12.c + LocalSaveCryptKey13.c + LocalSaveCryptKey14.c + LocalSaveCryptKey15.c +
                LocalSaveCryptKey16.c + LocalSaveCryptKey17.c + LocalSaveCryptKey18.c + LocalSaveCryptKey19.c +
                LocalSaveCryptKey20.c + LocalSaveCryptKey21.c + LocalSaveCryptKey22.c + LocalSaveCryptKey23.c +
                LocalSaveCryptKey24.c + LocalSaveCryptKey25.c + LocalSaveCryptKey26.c + LocalSaveCryptKey27.c +
                LocalSaveCryptKey28.c + LocalSaveCryptKey29.c + LocalSaveCryptKey30.c + LocalSaveCryptKey31.c;
		}
	}
    //--------------------------------------------------------------------------------
    // 認証送受信文字列等の文字置き換えテーブル.
    //--------------------------------------------------------------------------------
    public int[] authPackReplaceTable {
		get {
			// A new 32-element array is built on each read, so a caller that edits the returned
			// array does not change the stored entries. Element i comes from
			// AuthPackReplaceTable{i}.idx.
			return new int[] { 
                AuthPackReplaceTable0.idx,  AuthPackReplaceTable1.idx,  AuthPackReplaceTable2.idx,  AuthPackReplaceTable3.idx,  
                AuthPackReplaceTable4.idx,  AuthPackReplaceTable5.idx,  AuthPackReplaceTable6.idx,  AuthPackReplaceTable7.idx,  
                AuthPackReplaceTable8.idx,  AuthPackReplaceTable9.idx,  AuthPackReplaceTable10.idx, AuthPackReplaceTable11.idx, 
                AuthPackReplaceTable12.idx, AuthPackReplaceTable13.idx, AuthPackReplaceTable14.idx, AuthPackReplaceTable15.idx, 
                AuthPackReplaceTable16.idx, AuthPackReplaceTable17.idx, AuthPackReplaceTable18.idx, AuthPackReplaceTable19.idx, 
                AuthPackReplaceTable20.idx, AuthPackReplaceTable21.idx, AuthPackReplaceTable22.idx, AuthPackReplaceTable23.idx, 
                AuthPackReplaceTable24.idx, AuthPackReplaceTable25.idx, AuthPackReplaceTable26.idx, AuthPackReplaceTable27.idx, 
                AuthPackReplaceTable28.idx, AuthPackReplaceTable29.idx, AuthPackReplaceTable30.idx, AuthPackReplaceTable31.idx
            };
		}
	}
	//--------------------------------------------------------------------------------
	// アプリ内共有鍵文字列等の文字置き換えテーブル.
	//--------------------------------------------------------------------------------
	public int[] sharedPackReplaceTable {
		get {
			// Built the same way. The entries come from setSharedPackReplaceTable, which
			// deserializeServerSave calls with the parsed "packReplaceTable" string.
			return new int[] { 
                SharedPackReplaceTable0.idx,  SharedPackReplaceTable1.idx,  SharedPackReplaceTable2.idx,  SharedPackReplaceTable3.idx,  
                SharedPackReplaceTable4.idx,  SharedPackReplaceTable5.idx,  SharedPackReplaceTable6.idx,  SharedPackReplaceTable7.idx,  
                SharedPackReplaceTable8.idx,  SharedPackReplaceTable9.idx,  SharedPackReplaceTable10.idx, SharedPackReplaceTable11.idx, 
                SharedPackReplaceTable12.idx, SharedPackReplaceTable13.idx, SharedPackReplaceTable14.idx, SharedPackReplaceTable15.idx, 
                SharedPackReplaceTable16.idx, SharedPackReplaceTable17.idx, SharedPackReplaceTable18.idx, SharedPackReplaceTable19.idx, 
                SharedPackReplaceTable20.idx, SharedPackReplaceTable21.idx, SharedPackReplaceTable22.idx, SharedPackReplaceTable23.idx, 
                SharedPackReplaceTable24.idx, SharedPackReplaceTable25.idx, SharedPackReplaceTable26.idx, SharedPackReplaceTable27.idx, 
                SharedPackReplaceTable28.idx, SharedPackReplaceTable29.idx, SharedPackReplaceTable30.idx, SharedPackReplaceTable31.idx
            };
		}
	}
	//--------------------------------------------------------------------------------
	// 支払い情報.
	//--------------------------------------------------------------------------------
	DepositDetail _depositDetail = new DepositDetail();
	/// <summary>
	/// The same DepositDetail object is kept and updated in place by deserializeServerSave, so a
	/// reference taken from this getter earlier also shows later values.
	/// </summary>
	public DepositDetail depositDetail { get { return _depositDetail; } }
	//--------------------------------------------------------------------------------
	// サポートパラメータ.
	//--------------------------------------------------------------------------------
	SupportParam _supportParam = new SupportParam();
	/// <summary>
	/// Like depositDetail, this object is reused and refreshed in place rather than replaced.
	/// </summary>
	public SupportParam supportParam { get { return _supportParam; } }
	//--------------------------------------------------------------------------------
	// セーブデータ.
	//--------------------------------------------------------------------------------
	string _saveData = null;
	/// <summary>
	/// This is the one value here with a public setter. deserializeServerSave also overwrites it
	/// from the "saveData" key, so a value set by hand is replaced by the next deserialization that
	/// yields that key.
	/// </summary>
	public string saveData { get { return _saveData; } set { _saveData = value; } }
	//--------------------------------------------------------------------------------
	// サーバセーブデータのデシリアライズ.
	//--------------------------------------------------------------------------------
	public void deserializeServerSave(Dictionary<string, object> data) {
		// Each line pairs a server key with a delegate that stores the parsed value. Most are
		// plain field copies, while packReplaceTable and localSaveCryptKey go through setters that
		// assert their size.
		DataParser.parse(data, "nativeToken",       delegate(string nativeToken)          { _nativeToken      = nativeToken; });
		// The server's "sessionId" goes to _appSessionId; the native session id is never touched
		// here.
		DataParser.parse(data, "sessionId",         delegate(string sessionId)            { _appSessionId     = sessionId; });
		DataParser.parse(data, "inviteCode",        delegate(string inviteCode)           { _inviteCode       = inviteCode; });
		DataParser.parse(data, "inviteCount",       delegate(uint   inviteCount)          { _inviteCount      = inviteCount; });
		DataParser.parse(data, "inviteCountMax",    delegate(uint   inviteCountMax)       { _inviteCountMax   = inviteCountMax; });
		DataParser.parse(data, "closeSupportHtml",  delegate(string closeSupportHtml)     { _closeSupportHtml = closeSupportHtml; });
		// The table arrives as one comma-separated string. For example, "7, 2" splits into "7" and
		// " 2", parses to {7, 2}, and then fails the 32-entry assert in setSharedPackReplaceTable.
		// A valid input has 32 comma-separated integers.
		DataParser.parse(data, "packReplaceTable",   delegate(string packReplaceTableStr) {
			string[] packReplaceTableStrArr = packReplaceTableStr.Split(',');
			// The array is sized from the number of pieces, not from PACK_REPLACE_TABLE_SIZE, so
			// the length check happens later, in setSharedPackReplaceTable.
			int[] packReplaceTable = new int[packReplaceTableStrArr.Length];
			int i = 0;
			foreach (string s in packReplaceTableStrArr) {
				// int.Parse accepts surrounding whitespace but throws FormatException for an empty
				// piece, such as one from "1,,2" or a trailing comma. It throws OverflowException
				// for values outside int range, and nothing here catches either.
				packReplaceTable[i] = int.Parse(s);
				++i;
			}
			// The table is stored only after every piece has parsed, so a parse exception leaves
			// the previous shared table unchanged.
			setSharedPackReplaceTable(packReplaceTable);
		});
		// The string goes straight to setLocalSaveCryptKey, which asserts it is non-null and
		// exactly 32 characters before copying it into the holders.
		DataParser.parse(data, "localSaveCryptKey",   delegate(string localSaveCryptKeyStr) { setLocalSaveCryptKey(localSaveCryptKeyStr); });
		DataParser.parse(data, "registerUrl",         delegate(string registerUrl)          { _registerUrl      = registerUrl; });
		DataParser.parse(data, "updateLoginUrl",      delegate(string updateLoginUrl)       { _updateLoginUrl   = updateLoginUrl; });
		DataParser.parse(data, "customUrl",           delegate(string customUrl)            { _customUrl        = customUrl; });
		// The nested dictionary is handed to the existing DepositDetail's own
		// deserializeServerSave, updating that object rather than creating a new one.
		DataParser.parse(data, "depositDetail",       delegate(Dictionary<string, object> depositDetail) { _depositDetail.deserializeServerSave(depositDetail); });
		// Same in-place update for SupportParam, using its "url", "tagName" and "k" keys.
		DataParser.parse(data, "supportParam",        delegate(Dictionary<string, object> supportParam)  { _supportParam.deserializeServerSave(supportParam);  });
        // Overwrites whatever was last assigned through the saveData setter.
        DataParser.parse(data, "saveData",            delegate(string saveData)             { _saveData         = saveData; });
	}
    /// <summary>
    /// Stores the native session id that nativeSessionId returns; deserializeServerSave does not
    /// supply it.
    /// </summary>
    public void setNativeSessionId(string nativeSessionId) {
        // A null argument fails the assert.
        Sys.assert(nativeSessionId != null, "nativeSessionId is null.");
        _nativeSessionId = nativeSessionId;
    }
    /// <summary>
    /// Public, so code outside the constructor and deserializeServerSave can set the shared key.
    /// Character i of cryptKey goes to SharedCryptKey{i}.c for i from 0 to 31.
    /// </summary>
    public void setSharedCryptKey(string cryptKey) {
		Sys.assert(cryptKey != null, "cryptKey is null.");
		// Length counts UTF-16 chars, and each of the 32 is copied into one holder.
		Sys.assert(cryptKey.Length == Auth.CRYPT_KEY_LENGTH, "cryptKey length is invalid.");
        // The writes are unrolled across 32 separate holders. sharedCryptKey reads them back in
        // the same order, so calling setSharedCryptKey(s) and then reading sharedCryptKey gives a
        // string equal to s.
        SharedCryptKey0.c  = cryptKey[0];  SharedCryptKey1.c  = cryptKey[1];  SharedCryptKey2.c  = cryptKey[2];  SharedCryptKey3.c  = cryptKey[3];  
        SharedCryptKey4.c  = cryptKey[4];  SharedCryptKey5.c  = cryptKey[5];  SharedCryptKey6.c  = cryptKey[6];  SharedCryptKey7.c  = cryptKey[7];  
        SharedCryptKey8.c  = cryptKey[8];  SharedCryptKey9.c  = cryptKey[9];  SharedCryptKey10.c = cryptKey[10]; SharedCryptKey11.c = cryptKey[11]; 
        SharedCryptKey12.c = cryptKey[12]; SharedCryptKey13.c = cryptKey[13]; SharedCryptKey14.c = cryptKey[14]; SharedCryptKey15.c = cryptKey[15]; 
        SharedCryptKey16.c = cryptKey[16]; SharedCryptKey17.c = cryptKey[17]; SharedCryptKey18.c = cryptKey[18]; SharedCryptKey19.c = cryptKey[19]; 
        SharedCryptKey20.c = cryptKey[20]; SharedCryptKey21.c = cryptKey[21]; SharedCryptKey22.c = cryptKey[22]; SharedCryptKey23.c = cryptKey[23]; 
        SharedCryptKey24.c = cryptKey[24]; SharedCryptKey25.c = cryptKey[25]; SharedCryptKey26.c = cryptKey[26]; SharedCryptKey27.c = cryptKey[27]; 
        SharedCryptKey28.c = cryptKey[28]; SharedCryptKey29.c = cryptKey[29]; SharedCryptKey30.c = cryptKey[30]; SharedCryptKey31.c = cryptKey[31];
    }
    /// <summary>
    /// Public setter for the shared table, also reached from deserializeServerSave's
    /// "packReplaceTable" handler. Only the count of entries is asserted; the values themselves are
    /// not range-checked here.
    /// </summary>
    public void setSharedPackReplaceTable(int[] packReplaceTable) {
		Sys.assert(packReplaceTable != null, "packReplaceTable is null.");
		Sys.assert(packReplaceTable.Length == Auth.PACK_REPLACE_TABLE_SIZE, "packReplaceTable size is invalid.");
        // Entry i goes to SharedPackReplaceTable{i}.idx, keeping the order that
        // sharedPackReplaceTable returns.
        SharedPackReplaceTable0.idx  = packReplaceTable[0];  SharedPackReplaceTable1.idx  = packReplaceTable[1];  SharedPackReplaceTable2.idx  = packReplaceTable[2];  SharedPackReplaceTable3.idx  = packReplaceTable[3]; 
        SharedPackReplaceTable4.idx  = packReplaceTable[4];  SharedPackReplaceTable5.idx  = packReplaceTable[5];  SharedPackReplaceTable6.idx  = packReplaceTable[6];  SharedPackReplaceTable7.idx  = packReplaceTable[7]; 
        SharedPackReplaceTable8.idx  = packReplaceTable[8];  SharedPackReplaceTable9.idx  = packReplaceTable[9];  SharedPackReplaceTable10.idx = packReplaceTable[10]; SharedPackReplaceTable11.idx = packReplaceTable[11]; 
        SharedPackReplaceTable12.idx = packReplaceTable[12]; SharedPackReplaceTable13.idx = packReplaceTable[13]; SharedPackReplaceTable14.idx = packReplaceTable[14]; SharedPackReplaceTable15.idx = packReplaceTable[15]; 
        SharedPackReplaceTable16.idx = packReplaceTable[16]; SharedPackReplaceTable17.idx = packReplaceTable[17]; SharedPackReplaceTable18.idx = packReplaceTable[18]; SharedPackReplaceTable19.idx = packReplaceTable[19]; 
        SharedPackReplaceTable20.idx = packReplaceTable[20]; SharedPackReplaceTable21.idx = packReplaceTable[21]; SharedPackReplaceTable22.idx = packReplaceTable[22]; SharedPackReplaceTable23.idx = packReplaceTable[23]; 
        SharedPackReplaceTable24.idx = packReplaceTable[24]; SharedPackReplaceTable25.idx = packReplaceTable[25]; SharedPackReplaceTable26.idx = packReplaceTable[26]; SharedPackReplaceTable27.idx = packReplaceTable[27]; 
        SharedPackReplaceTable28.idx = packReplaceTable[28]; SharedPackReplaceTable29.idx = packReplaceTable[29]; SharedPackReplaceTable30.idx = packReplaceTable[30]; SharedPackReplaceTable31.idx = packReplaceTable[31];
    }
    /// <summary>
    /// Private; the constructor calls it to fill the holders that authCryptKey reads.
    /// </summary>
    private void setAuthCryptKey(string cryptKey) {
		Sys.assert(cryptKey != null, "cryptKey is null.");
		Sys.assert(cryptKey.Length == Auth.CRYPT_KEY_LENGTH, "cryptKey length is invalid.");
        // Same unrolled per-character copy as setSharedCryptKey, so authCryptKey returns exactly
        // the string passed here.
        AuthCryptKey0.c  = cryptKey[0];  AuthCryptKey1.c  = cryptKey[1];  AuthCryptKey2.c  = cryptKey[2];  AuthCryptKey3.c  = cryptKey[3];  
        AuthCryptKey4.c  = cryptKey[4];  AuthCryptKey5.c  = cryptKey[5];  AuthCryptKey6.c  = cryptKey[6];  AuthCryptKey7.c  = cryptKey[7];  
        AuthCryptKey8.c  = cryptKey[8];  AuthCryptKey9.c  = cryptKey[9];  AuthCryptKey10.c = cryptKey[10]; AuthCryptKey11.c = cryptKey[11]; 
        AuthCryptKey12.c = cryptKey[12]; AuthCryptKey13.c = cryptKey[13]; AuthCryptKey14.c = cryptKey[14]; AuthCryptKey15.c = cryptKey[15]; 
        AuthCryptKey16.c = cryptKey[16]; AuthCryptKey17.c = cryptKey[17]; AuthCryptKey18.c = cryptKey[18]; AuthCryptKey19.c = cryptKey[19]; 
        AuthCryptKey20.c = cryptKey[20]; AuthCryptKey21.c = cryptKey[21]; AuthCryptKey22.c = cryptKey[22]; AuthCryptKey23.c = cryptKey[23]; 
        AuthCryptKey24.c = cryptKey[24]; AuthCryptKey25.c = cryptKey[25]; AuthCryptKey26.c = cryptKey[26]; AuthCryptKey27.c = cryptKey[27]; 
        AuthCryptKey28.c = cryptKey[28]; AuthCryptKey29.c = cryptKey[29]; AuthCryptKey30.c = cryptKey[30]; AuthCryptKey31.c = cryptKey[31];
    }
    /// <summary>
    /// Private; the constructor calls it with the 32-entry array that authPackReplaceTable later
    /// returns element by element.
    /// </summary>
    private void setAuthPackReplaceTable(int[] packReplaceTable) {
		Sys.assert(packReplaceTable != null, "packReplaceTable is null.");
		Sys.assert(packReplaceTable.Length == Auth.PACK_REPLACE_TABLE_SIZE, "packReplaceTable size is invalid.");
        // No value checks are made, only the 32-entry count, so any ints given are returned
        // unchanged by the getter.
        AuthPackReplaceTable0.idx  = packReplaceTable[0];  AuthPackReplaceTable1.idx  = packReplaceTable[1];  AuthPackReplaceTable2.idx  = packReplaceTable[2];  AuthPackReplaceTable3.idx  = packReplaceTable[3]; 
        AuthPackReplaceTable4.idx  = packReplaceTable[4];  AuthPackReplaceTable5.idx  = packReplaceTable[5];  AuthPackReplaceTable6.idx  = packReplaceTable[6];  AuthPackReplaceTable7.idx  = packReplaceTable[7]; 
        AuthPackReplaceTable8.idx  = packReplaceTable[8];  AuthPackReplaceTable9.idx  = packReplaceTable[9];  AuthPackReplaceTable10.idx = packReplaceTable[10]; AuthPackReplaceTable11.idx = packReplaceTable[11]; 
        AuthPackReplaceTable12.idx = packReplaceTable[12]; AuthPackReplaceTable13.idx = packReplaceTable[13]; AuthPackReplaceTable14.idx = packReplaceTable[14]; AuthPackReplaceTable15.idx = packReplaceTable[15]; 
        AuthPackReplaceTable16.idx = packReplaceTable[16]; AuthPackReplaceTable17.idx = packReplaceTable[17]; AuthPackReplaceTable18.idx = packReplaceTable[18]; AuthPackReplaceTable19.idx = packReplaceTable[19]; 
        AuthPackReplaceTable20.idx = packReplaceTable[20]; AuthPackReplaceTable21.idx = packReplaceTable[21]; AuthPackReplaceTable22.idx = packReplaceTable[22]; AuthPackReplaceTable23.idx = packReplaceTable[23]; 
        AuthPackReplaceTable24.idx = packReplaceTable[24]; AuthPackReplaceTable25.idx = packReplaceTable[25]; AuthPackReplaceTable26.idx = packReplaceTable[26]; AuthPackReplaceTable27.idx = packReplaceTable[27]; 
        AuthPackReplaceTable28.idx = packReplaceTable[28]; AuthPackReplaceTable29.idx = packReplaceTable[29]; AuthPackReplaceTable30.idx = packReplaceTable[30]; AuthPackReplaceTable31.idx = packReplaceTable[31];
    }
    /// <summary>
    /// Private; the constructor calls it so that uuidCryptKey is available as soon as an Auth
    /// exists.
    /// </summary>
    private void setUuidCryptKey(string cryptKey) {
		Sys.assert(cryptKey != null, "cryptKey is null.");
		Sys.assert(cryptKey.Length == Auth.CRYPT_KEY_LENGTH, "cryptKey length is invalid.");
        // Same one-character-per-holder copy, in index order.
        UuidCryptKey0.c  = cryptKey[0];  UuidCryptKey1.c  = cryptKey[1];  UuidCryptKey2.c  = cryptKey[2];  UuidCryptKey3.c  = cryptKey[3];  
        UuidCryptKey4.c  = cryptKey[4];  UuidCryptKey5.c  = cryptKey[5];  UuidCryptKey6.c  = cryptKey[6];  UuidCryptKey7.c  = cryptKey[7];  
        UuidCryptKey8.c  = cryptKey[8];  UuidCryptKey9.c  = cryptKey[9];  UuidCryptKey10.c = cryptKey[10]; UuidCryptKey11.c = cryptKey[11]; 
        UuidCryptKey12.c = cryptKey[12]; UuidCryptKey13.c = cryptKey[13]; UuidCryptKey14.c = cryptKey[14]; UuidCryptKey15.c = cryptKey[15]; 
        UuidCryptKey16.c = cryptKey[16]; UuidCryptKey17.c = cryptKey[17]; UuidCryptKey18.c = cryptKey[18]; UuidCryptKey19.c = cryptKey[19]; 
        UuidCryptKey20.c = cryptKey[20]; UuidCryptKey21.c = cryptKey[21]; UuidCryptKey22.c = cryptKey[22]; UuidCryptKey23.c = cryptKey[23]; 
        UuidCryptKey24.c = cryptKey[24]; UuidCryptKey25.c = cryptKey[25]; UuidCryptKey26.c = cryptKey[26]; UuidCryptKey27.c = cryptKey[27]; 
        UuidCryptKey28.c = cryptKey[28]; UuidCryptKey29.c = cryptKey[29]; UuidCryptKey30.c = cryptKey[30]; UuidCryptKey31.c = cryptKey[31];
    }
    /// <summary>
    /// Private; called from deserializeServerSave's "localSaveCryptKey" handler with the server
    /// string.
    /// </summary>
    private void setLocalSaveCryptKey(string cryptKey) {
		Sys.assert(cryptKey != null, "cryptKey is null.");
		Sys.assert(cryptKey.Length == Auth.CRYPT_KEY_LENGTH, "cryptKey length is invalid.");
        // Same unrolled copy; localSaveCryptKey returns these 32 characters in the same order.
        LocalSaveCryptKey0.c  = cryptKey[0];  LocalSaveCryptKey1.c  = cryptKey[1];  LocalSaveCryptKey2.c  = cryptKey[2];  LocalSaveCryptKey3.c  = cryptKey[3];  
        LocalSaveCryptKey4.c  = cryptKey[4];  LocalSaveCryptKey5.c  = cryptKey[5];  LocalSaveCryptKey6.c  = cryptKey[6];  LocalSaveCryptKey7.c  = cryptKey[7];  
        LocalSaveCryptKey8.c  = cryptKey[8];  LocalSaveCryptKey9.c  = cryptKey[9];  LocalSaveCryptKey10.c = cryptKey[10]; LocalSaveCryptKey11.c = cryptKey[11]; 
        LocalSaveCryptKey12.c = cryptKey[12]; LocalSaveCryptKey13.c = cryptKey[13]; LocalSaveCryptKey14.c = cryptKey[14]; LocalSaveCryptKey15.c = cryptKey[15]; 
        LocalSaveCryptKey16.c = cryptKey[16]; LocalSaveCryptKey17.c = cryptKey[17]; LocalSaveCryptKey18.c = cryptKey[18]; LocalSaveCryptKey19.c = cryptKey[19]; 
        LocalSaveCryptKey20.c = cryptKey[20]; LocalSaveCryptKey21.c = cryptKey[21]; LocalSaveCryptKey22.c = cryptKey[22]; LocalSaveCryptKey23.c = cryptKey[23]; 
        LocalSaveCryptKey24.c = cryptKey[24]; LocalSaveCryptKey25.c = cryptKey[25]; LocalSaveCryptKey26.c = cryptKey[26]; LocalSaveCryptKey27.c = cryptKey[27]; 
        LocalSaveCryptKey28.c = cryptKey[28]; LocalSaveCryptKey29.c = cryptKey[29]; LocalSaveCryptKey30.c = cryptKey[30]; LocalSaveCryptKey31.c = cryptKey[31];
    }
}
