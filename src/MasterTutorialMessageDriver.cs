/*
 * Loads tutorial message packs from one CSV keyed by messageId and returns them by id, asserting
 * first that the id is known.
 */
using System.Collections;

public class MasterTutorialMessageDriver : AbstractDriver, IMasterDriver
{
	private Hashtable _tutorialMessagePacks = new Hashtable();

	public MasterTutorialMessageDriver()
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
			"Tutorial/MasterTutorialMessage"
		};
	}

	public System.Collections.IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		Sys.assert(csvs.Length == getResPaths(null).Length, "There is not enough csv or it isnt tutorials csvs.");
		HeaderCSVObj tutorialMessageCsv = csvs[0];
		Sys.assert(tutorialMessageCsv.name.Equals("MasterTutorialMessage"), "csvs index 0 is not master tutorial message.");
		// Keys come from uint.Parse of the messageId column, so a non-numeric or negative id
		// throws during the load.
		_tutorialMessagePacks.Update("messageId", (string key) => uint.Parse(key), (CSVObj.Row h, CSVObj.Row r, uint k) => new MasterTutorialMessagePack(k), tutorialMessageCsv);
		yield break;
	}

	public MasterTutorialMessagePack getTutorialMessagePack(uint messageId)
	{
		// An unknown id fails this assert before the Hashtable lookup runs.
		Sys.assert(_tutorialMessagePacks.ContainsKey(messageId), "unknown message id.");
		return _tutorialMessagePacks[messageId] as MasterTutorialMessagePack;
	}
}
