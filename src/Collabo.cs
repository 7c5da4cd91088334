/*
 * Holds a received campaign notice (campaign id, title and message) loaded from server save data.
 * The id also acts as the on/off switch. isEnabled reads true for any id other than
 * INVALID_CAMPAIGN_ID, which is 0. clearReceiveParam resets all three values, which switches the
 * notice off.
 */
using System.Collections.Generic;


public class Collabo : AbstractData {
	public static uint INVALID_CAMPAIGN_ID	= 0;

	public bool isEnabled {
		get{ return !(_receiveCampaignId == INVALID_CAMPAIGN_ID); }
	}

	// 受信キャンペーンIDを取得.
	public uint receiveCampaignId {
		get { return _receiveCampaignId; }
	}
	
	// 受信タイトルを取得.
	public string receiveTitle {
		get { return _receiveTitle; }
	}
	
	// 受信メッセージを取得.
	public string receiveMessage {
		get { return _receiveMessage; }
	}


	//--------------------------------
	// シリアライズ/デシリアライズ
	//--------------------------------
	public void deserializeServerSave( Dictionary<string, object> data ) {
		// Resetting first means any key absent from this data keeps its default instead of a value
		// left from an earlier load.
		clearReceiveParam();

		DataParser.parse<uint>(data, "receiveCampaignId", (receiveCampaignId)=>{
			_receiveCampaignId = receiveCampaignId;
		});
		DataParser.parse<string>(data, "receiveTitle", (receiveTitle)=>{
			_receiveTitle = receiveTitle;
		});
		DataParser.parse<string>(data, "receiveMessage", (receiveMessage)=>{
			_receiveMessage = receiveMessage;
		});
	}

	/** 受信情報をクリア */
	public void clearReceiveParam() {
		_receiveCampaignId	= INVALID_CAMPAIGN_ID;
		_receiveTitle		= null;
		_receiveMessage		= null;
	}

	private uint _receiveCampaignId	= INVALID_CAMPAIGN_ID;
	private string _receiveTitle	= null;
	private string _receiveMessage	= null;
}
