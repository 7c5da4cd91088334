using System.Collections;

/// <summary>
/// The resource index (ResourceManager.RES_INFOS_NAME): one MasterResourceInfo per resource key
/// (the managed path with "/" made "_", as ResourceManager.createResInfoKey gives it).
/// </summary>
public class MasterResourceInfoDriver
{
	Hashtable _infos = new Hashtable();

	/// <summary>
	/// Replaces the index with the rows of the given table.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		Sys.assert(csvs.Length == 1, "There is not resource info csv.");

		_infos.Clear();
		_infos.Update<string>(
			"key",
			(string key) => key,
			(CSVObj.Row header, CSVObj.Row row, string key) => new MasterResourceInfo(key),
			csvs[0]);

		yield break;
	}

	/// <summary>
	/// The entry for a resource key, or null when the index does not list it.
	/// </summary>
	public MasterResourceInfo get(string key)
	{
		return _infos[key] as MasterResourceInfo;
	}
}
