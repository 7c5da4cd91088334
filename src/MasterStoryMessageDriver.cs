/*
 * Loads story message packs from a single CSV keyed by messageId and returns them by id after
 * asserting that the id is known. The packs use the MasterTutorialMessagePack type.
 */
using System.Collections;

public class MasterStoryMessageDriver : AbstractDriver, IMasterDriver
{
	private Hashtable _storyMessagePacks = new Hashtable();

	public MasterStoryMessageDriver()
		: base(AbstractDriver.DRIVER_TYPE.MASTER)
	{
	}

	public override System.Collections.Generic.List<AbstractData> getDatas()
	{
		return null;
	}

	public string[] getResPaths(string[] keys)
	{
		return new string[1]
		{
			"Story/MasterStoryMessage"
		};
	}

	public System.Collections.IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		Sys.assert(csvs.Length == getResPaths(null).Length, "There is not enough csv or it isnt story csvs.");
		HeaderCSVObj storyMessageCsv = csvs[0];
		Sys.assert(storyMessageCsv.name.Equals("MasterStoryMessage"), "csvs index 0 is not master story message.");
		// The messageId column goes through uint.Parse, so a non-numeric or negative id throws
		// during the load.
		_storyMessagePacks.Update("messageId", (string key) => uint.Parse(key), (CSVObj.Row h, CSVObj.Row r, uint k) => new MasterTutorialMessagePack(k), storyMessageCsv);
		yield break;
	}

	public MasterTutorialMessagePack getStoryMessagePack(uint messageId)
	{
		// Includes the requested id in the assert message, so the missing entry can be identified.
		Sys.assert(_storyMessagePacks.ContainsKey(messageId), "unknown message id. messageId:" + messageId);
		return _storyMessagePacks[messageId] as MasterTutorialMessagePack;
	}
}
