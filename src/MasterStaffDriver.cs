/// <summary>
/// Loads four staff master tables from CSV and serves each as a uint-keyed dictionary. The static
/// UPDATES table maps each CSV name to a DataUpdate, which holds the target slot and the static
/// routine that parses that CSV. updateFromMaster looks up each incoming CSV by name and feeds it
/// into the Hashtable at that slot of _tables. getResPaths builds the load list from the same
/// UPDATES keys, so a table is loaded only if it has both a DATA value and an UPDATES entry. The
/// typed getters and getDatas read the filled tables.
/// </summary>
public class MasterStaffDriver : AbstractDriver, IMasterDriver
{
	/// <summary>
	/// Pairs a slot in _tables with the static routine that fills that slot from one CSV.
	/// </summary>
	private class DataUpdate
	{
		private DATA _dataType = default(DATA);

		private System.Action<System.Collections.Hashtable, HeaderCSVObj> _update;

		public DATA dataType
		{
			get
			{
				return _dataType;
			}
		}

		public System.Action<System.Collections.Hashtable, HeaderCSVObj> update
		{
			get
			{
				return _update;
			}
		}

		public DataUpdate(DATA dataType, System.Action<System.Collections.Hashtable, HeaderCSVObj> update)
		{
			_dataType = dataType;
			_update = update;
		}
	}

	private enum DATA
	{
		PROJECT,
		COMPANY,
		POST,
		PERSON
	}

	/// <summary>
	/// Keyed by CSV name, and built once in the static constructor, so every instance shares it.
	/// </summary>
	private static readonly System.Collections.Hashtable UPDATES;

	private System.Collections.Hashtable[] _tables;

	static MasterStaffDriver()
	{
		System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
		hashtable.Add("MasterStaffProject", new DataUpdate(DATA.PROJECT, updateProject));
		hashtable.Add("MasterStaffCompany", new DataUpdate(DATA.COMPANY, updateCompany));
		hashtable.Add("MasterStaffPost", new DataUpdate(DATA.POST, updatePost));
		hashtable.Add("MasterStaffPerson", new DataUpdate(DATA.PERSON, updatePerson));
		UPDATES = hashtable;
	}

	public MasterStaffDriver()
		: base(AbstractDriver.DRIVER_TYPE.MASTER)
	{
		// Creates one Hashtable per DATA value, indexed by the value's int. This works because
		// DATA runs from 0 to 3 with no gaps.
		_tables = new System.Collections.Hashtable[EnumExtension.Length<DATA>()];
		foreach (DATA key in EnumExtension.Values<DATA>())
		{
			int index = (int)key;
			_tables[index] = new System.Collections.Hashtable();
		}
	}

	/// <summary>
	/// Flattens the tables into one list, slot by slot. Within each table the order is the
	/// Hashtable's, which is not specified.
	/// </summary>
	public override System.Collections.Generic.List<AbstractData> getDatas()
	{
		System.Collections.Generic.List<AbstractData> list = new System.Collections.Generic.List<AbstractData>();
		System.Collections.Hashtable[] tables = _tables;
		foreach (System.Collections.Hashtable table in tables)
		{
			foreach (object value in table.Values)
			{
				list.Add(value as AbstractData);
			}
		}
		return list;
	}

	public string[] getResPaths(string[] keys)
	{
		// Hashtable key order is not specified, so the paths are not guaranteed to come out in
		// DATA order.
		string[] array = new string[UPDATES.Count];
		int num = 0;
		foreach (object current in UPDATES.Keys)
		{
			array[num++] = "Staff/" + current;
		}
		return array;
	}

	public System.Collections.IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		// Only the count is asserted, so a CSV whose name is not in UPDATES is skipped without
		// notice. Yielding once per matched CSV spreads the loads across coroutine steps.
		Sys.assert(csvs.Length == getResPaths(null).Length, "There is not csv or it isnt staff csv.");
		foreach (HeaderCSVObj csv in csvs)
		{
			string name = csv.name;
			if (UPDATES.ContainsKey(name))
			{
				DataUpdate dataUpdate = UPDATES[name] as DataUpdate;
				dataUpdate.update(_tables[(int)dataUpdate.dataType], csv);
				yield return null;
			}
		}
	}

	public System.Collections.Generic.Dictionary<uint, MasterStaffProject> getProjects()
	{
		return gets<MasterStaffProject>(DATA.PROJECT);
	}

	public System.Collections.Generic.Dictionary<uint, MasterStaffCompany> getCompanys()
	{
		return gets<MasterStaffCompany>(DATA.COMPANY);
	}

	public System.Collections.Generic.Dictionary<uint, MasterStaffPost> getPosts()
	{
		return gets<MasterStaffPost>(DATA.POST);
	}

	public System.Collections.Generic.Dictionary<uint, MasterStaffPerson> getPersons()
	{
		return gets<MasterStaffPerson>(DATA.PERSON);
	}

	private System.Collections.Generic.Dictionary<uint, T> gets<T>(DATA dataType) where T : AbstractData, IMasterData
	{
		// Uses the same int slot that the constructor and updateFromMaster use for this DATA
		// value.
		int index = (int)dataType;
		return _tables[index].ToDictionary<uint, T>();
	}

	private static void updateProject(System.Collections.Hashtable table, HeaderCSVObj csv)
	{
		// Rows are keyed by the projectId column through uint.Parse, which throws on text that is
		// not a non-negative whole number within uint range.
		table.Update("projectId", (string key) => uint.Parse(key), (CSVObj.Row r, CSVObj.Row h, uint k) => new MasterStaffProject(), csv);
	}

	private static void updateCompany(System.Collections.Hashtable table, HeaderCSVObj csv)
	{
		table.Update("companyId", (string key) => uint.Parse(key), (CSVObj.Row r, CSVObj.Row h, uint k) => new MasterStaffCompany(), csv);
	}

	private static void updatePost(System.Collections.Hashtable table, HeaderCSVObj csv)
	{
		table.Update("postId", (string key) => uint.Parse(key), (CSVObj.Row r, CSVObj.Row h, uint k) => new MasterStaffPost(), csv);
	}

	private static void updatePerson(System.Collections.Hashtable table, HeaderCSVObj csv)
	{
		table.Update("personId", (string key) => uint.Parse(key), (CSVObj.Row r, CSVObj.Row h, uint k) => new MasterStaffPerson(), csv);
	}
}
