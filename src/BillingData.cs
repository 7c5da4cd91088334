/*
 * Local-save record of two billing strings, receipt and signature, both starting empty.
 * serializeLocalSave writes them under the keys "receipt" and "signature", and
 * deserializeLocalSave reads them back through DataParser.parse, assigning each in its callback.
 */
using System.Collections.Generic;

public class BillingData : AbstractData, ILocalSaveData {
	private string _receipt = string.Empty;
	private string _signature = string.Empty;

	//=====================================================
	// パブリックメソッド
	//=====================================================
	//----------------------------
	// プロパティ
	//----------------------------
	//判定用文字列1
	public string receipt {
		get { return _receipt; }
		set { _receipt = value; }
	}

	//判定用文字列2
	public string signature {
		get { return _signature; }
		set { _signature = value; }
	}

	//----------------------------
	// パブリックメソッド
	//----------------------------
	//シリアライズ
	public void serializeLocalSave(Dictionary<string, object> dstData) { 
		// These key names must match the ones read in deserializeLocalSave.
		dstData["receipt"] = _receipt;
		dstData["signature"] = _signature;
	}

	//デシリアライズ
	public void deserializeLocalSave(Dictionary<string, object> srcData) {
		// Each field is assigned only inside its callback, so any effect of a missing key depends
		// on DataParser.parse.
		DataParser.parse(srcData, "receipt", (string receipt) => { _receipt = receipt; }); 
		DataParser.parse(srcData, "signature", (string s) => { _signature = s; }); 
	}
}
