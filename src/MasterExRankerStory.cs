/*
 * One ExRanker story row from a CSV master. The constructor stores only the story ID.
 * deserializeMaster then fills every field, storyId included, from a header row and a data row
 * through HeaderCSVObj.find callbacks.
 */
using System;

public class MasterExRankerStory : AbstractData, IMasterData
{
	public const uint INVALID_MESSAGE_ID = 0;

	public enum TRIGGER : uint
	{
		/// <summary>
		/// The trigger column goes through Enum.Parse, so a cell may hold a member name or its
		/// number, e.g. "4" yields DUNGEON_GOAL.
		/// </summary>
		DAMAGE		= 0,
		GAME_OVER	= 1,
		LOCKED_TREASURE = 2,
		AVATAR		= 3,
		DUNGEON_GOAL = 4,
		// Other names the callers use, by the player total each one reads (StoryManager).
		TREASURE = AVATAR,
		/// <summary>
		/// Aliases share values, so a parsed "MEDAL" equals DAMAGE and the two cannot be told apart
		/// afterwards.
		/// </summary>
		MEDAL = DAMAGE,
		DUNGEON_FAILED = GAME_OVER,
		TREASURE_LOCK = LOCKED_TREASURE,
	}

	private uint _storyId;
	private TRIGGER _trigger;
	private uint _value;
	private uint _messageId;
	private uint _skipWhenClearedStoryId;

	public MasterExRankerStory(uint storyId)
	{
		_storyId = storyId;
	}

	public uint storyId			{ get { return _storyId; } }
	public TRIGGER trigger		{ get { return _trigger; } }
	public uint value			{ get { return _value; } }
	public uint messageId		{ get { return _messageId; } }
	public uint skipWhenClearedStoryId		{ get { return _skipWhenClearedStoryId; } }

	public bool isSkipWhenClearedStoryId { get { return _skipWhenClearedStoryId != 0; } }

	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		HeaderCSVObj.find(header, data, "storyId", (string i) => { this._storyId = uint.Parse(i); });
		// A blank cell falls back to 0, which is DAMAGE.
		HeaderCSVObj.find(header, data, "trigger", (string i) => { this._trigger = string.IsNullOrEmpty(i) ? 0 : (TRIGGER)Enum.Parse(typeof(TRIGGER), i); });
		HeaderCSVObj.find(header, data, "value", (string i) => { this._value = string.IsNullOrEmpty(i) ? 0 : uint.Parse(i); });
		HeaderCSVObj.find(header, data, "messageId", (string i) => { this._messageId = uint.Parse(i); });
		HeaderCSVObj.find(header, data, "skipWhenClearedStoryId", (string i) => { this._skipWhenClearedStoryId = string.IsNullOrEmpty(i) ? 0 : uint.Parse(i); });
	}
}
