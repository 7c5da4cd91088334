/*
 * Holds one reward entry from a master CSV row: a hit ratio and a gift given by its type, id and
 * count. deserializeMaster fills all four fields by column name and stores the "value" column as
 * the count.
 */
using UnityEngine;

public class MasterQuestionReward : AbstractData, IMasterData {
	//--------------------------------------------------------------------------------
	//メンバ変数
	//--------------------------------------------------------------------------------
	private uint _hitRatio;
	/// <summary>
	/// Stays CARD until a contentType column is parsed.
	/// </summary>
	private Gift.TYPE _contentType = Gift.TYPE.CARD;
	private uint _contentId;
	private uint _count;

	/// <summary>
	/// Any value is accepted here, including zero, and the CSV hitRatio column later replaces it.
	/// </summary>
	public MasterQuestionReward(uint hitRatio) {
		this._hitRatio = hitRatio;
	}
	public uint hitRatio { get { return this._hitRatio; } }
	public Gift.TYPE contentType { get { return this._contentType; } }
	public uint contentId { get { return this._contentId; } }
	public uint count { get { return this._count; } }

	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data) {
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");
		HeaderCSVObj.find(header, data, "hitRatio", delegate (string v) { this._hitRatio = uint.Parse(v); });
		HeaderCSVObj.find(header, data, "contentType", delegate (string v) { this._contentType = (Gift.TYPE)int.Parse(v); });
		HeaderCSVObj.find(header, data, "contentId", delegate (string v) { this._contentId = uint.Parse(v); });
		HeaderCSVObj.find(header, data, "value", delegate (string v) { this._count = uint.Parse(v); });
	}
}
