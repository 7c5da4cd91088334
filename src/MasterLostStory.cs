/// <summary>
/// One lost-story row from a CSV master; the constructor stores the story ID, and deserializeMaster
/// overwrites it and fills the series, completion count and message ID from the header and data
/// rows.
/// </summary>
public class MasterLostStory : AbstractData, IMasterData
{
	public const uint NOT_SETTING_SERIES_ID = 0;
	public const uint NOT_SETTING_COMPLETE_NUM = 0;

	private uint _storyId;
	private uint _seriesId;
	private uint _completeNum;
	private uint _messageId;

	public MasterLostStory(uint storyId)
	{
		_storyId = storyId;
	}

	public uint storyId			{ get { return _storyId; } }
	public uint seriesId		{ get { return _seriesId; } }
	public uint completeNum		{ get { return _completeNum; } }
	public uint messageId		{ get { return _messageId; } }

	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		// No blank fallback here: uint.Parse throws on empty text.
		HeaderCSVObj.find(header, data, "storyId", (string i) => { this._storyId = uint.Parse(i); });
		// Blank seriesId and completeNum cells become 0, the value of the NOT_SETTING constants.
		HeaderCSVObj.find(header, data, "seriesId", (string i) => { this._seriesId = string.IsNullOrEmpty(i) ? 0 : uint.Parse(i); });
		HeaderCSVObj.find(header, data, "completeNum", (string i) => { this._completeNum = string.IsNullOrEmpty(i) ? 0 : uint.Parse(i); });
		HeaderCSVObj.find(header, data, "messageId", (string i) => { this._messageId = uint.Parse(i); });
	}
}
