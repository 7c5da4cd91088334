/*
 * Holds the avatar master tables (eyes, mouths, hair, faces, accessories, personalities, costumes,
 * parts groups, colours and classes) in an array of Hashtables, one per DATA slot, and builds
 * avatars from class entries. updateFromMaster clears every slot. It then passes each incoming CSV
 * to the parse function that UPDATES lists under that CSV's name, which writes into the slot
 * paired with it; several CSV names feed the same slot. The getters and get<T> read those slots by
 * uint id, while class rows sit in a three-level table keyed by typeId, grade and pattern. The
 * static createAvatar methods find a class entry through the DataManager singleton and copy its
 * costume and accessory choices onto a clone of a base avatar, so that instance must already be
 * loaded.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アバター系のマスターはグループが多いのでドライバーにして統一性を保つ
/// </summary>
public class MasterAvatarDriver : AbstractDriver, IMasterDriver
{
	/// <summary>
	/// Maps each master CSV name to the slot it fills and the static function that parses it. The
	/// hair unique-shape files and the costume-head unique-offset files point at the same slots as
	/// their base tables. getResPaths also builds its paths from these keys, so an entry added here
	/// is both requested and parsed.
	/// </summary>
	private static readonly Hashtable UPDATES = new Hashtable()
		{
			{ "MasterAvatarEye", new DataUpdate(DATA.EYE, updateEyes) },
			{ "MasterAvatarMouth", new DataUpdate(DATA.MOUTH, updateMouths) },
			{ "MasterAvatarHair", new DataUpdate(DATA.HAIR, updateHairs) },
			{ "MasterAvatarHairMUniqueShape", new DataUpdate(DATA.HAIR, updateHairMUniqueShapes) },
			{ "MasterAvatarHairFUniqueShape", new DataUpdate(DATA.HAIR, updateHairFUniqueShapes) },
			{ "MasterAvatarFace", new DataUpdate(DATA.FACE, updateFaces) },
			{ "MasterAvatarAccessory", new DataUpdate(DATA.ACCE, updateAcces) },
			{ "MasterAvatarPersonality", new DataUpdate(DATA.PERSONALITY, updatePersonalities) },
			{ "MasterCostumeBody", new DataUpdate(DATA.COS_BODY, updateCosBodies) },
			{ "MasterCostumeHead", new DataUpdate(DATA.COS_HEAD, updateCosHeads) },
			{ "MasterCostumeHeadMUniqueOffset", new DataUpdate(DATA.COS_HEAD, updateCosHeadMUniqueOffsets) },
			{ "MasterCostumeHeadFUniqueOffset", new DataUpdate(DATA.COS_HEAD, updateCosHeadFUniqueOffsets) },
			{ "MasterAvatarPartsGroup", new DataUpdate(DATA.PARTS_GROUP, updatePartsGroups) },
			{ "MasterAvatarColorEye", new DataUpdate(DATA.COLOR_EYE, updateColorEyes) },
			{ "MasterAvatarColorHair", new DataUpdate(DATA.COLOR_HAIR, updateColorHairs) },
			{ "MasterAvatarColorSkin", new DataUpdate(DATA.COLOR_SKIN, updateColorSkins) },
			{ "MasterClass", new DataUpdate(DATA.CLASS, updateClass) },
		};

	/// <summary>
	/// Each value is an index into _avatars, so these members decide which table each lookup reads.
	/// CLASS is the only slot that holds nested tables instead of data objects.
	/// </summary>
	private enum DATA
	{
		EYE,
		MOUTH,
		HAIR,
		FACE,
		ACCE,
		PERSONALITY,
		COS_BODY,
		COS_HEAD,
		PARTS_GROUP,
		COLOR_EYE,
		COLOR_HAIR,
		COLOR_SKIN,
		CLASS,
	}

	/// <summary>
	/// Pairs a DATA slot with the function that fills that slot's table from one CSV. Instances are
	/// built once in UPDATES and only read afterwards.
	/// </summary>
	private class DataUpdate
	{
		DATA _dataType;
		System.Action<Hashtable, HeaderCSVObj> _update;

		public DataUpdate(DATA dataType, System.Action<Hashtable, HeaderCSVObj> update)
		{
			_dataType = dataType;
			_update = update;
		}

		public DATA dataType { get { return _dataType; } }
		public System.Action<Hashtable, HeaderCSVObj> update { get { return _update; } }
	}

	/// <summary>
	/// Indexed by (int)DATA. Most slots map a uint id to a data object; the CLASS slot maps typeId
	/// to grade to pattern.
	/// </summary>
	private Hashtable[] _avatars = null;

	public MasterAvatarDriver() : base(new DRIVER_TYPE[1])
	{
		// Sized from the DATA enum so every (int)DATA index used below is in range. Each slot
		// starts as an empty table, so lookups made before loading return null instead of
		// throwing.
		_avatars = new Hashtable[EnumExtension.Length<DATA>()];
		for(var i = 0; i < _avatars.Length; ++i)
		{
			_avatars[i] = new Hashtable();
		}
	}

	/**
	 * @breif Rankingから、アバターを作成する
	 */
	public static AbstractCharacter.Avatar createAvatarByRank(AbstractCharacter.Avatar baseAvatar, RankingSeason season, uint rankingId, uint rank)
	{
		// 順位から、順位に基づくRareIDを導出
		var grade = RankingGrade.getByRank(season, rank);

		return createAvatarByRankingGrade(baseAvatar, rankingId, grade);
	}

	/**
	 * @breif Rankingから、アバターを作成する
	 */
	public static AbstractCharacter.Avatar createAvatarByRankingGrade(AbstractCharacter.Avatar baseAvatar, uint rankingId, RankingGrade grade)
	{
		var driver = SingletonBase<DataManager>.getInstance().masterAvatar;

		// The ranking id is used as the class typeId, and the ranking grade is converted to a
		// class grade. Pattern 1 is passed explicitly rather than relying on the default. getClass
		// returns null when any level is missing, and createAvatarByClass reads classInfo's
		// fields, so the entry must exist.
		var class_info = driver.getClass(rankingId, RankingGrade.getTargetClassGrade(grade), 1);

		return createAvatarByClass(baseAvatar, class_info);
	}

	/**
	 * @breif クラス情報からアバターを作成する
	 */
	public static AbstractCharacter.Avatar createAvatarByClassGrade(AbstractCharacter.Avatar baseAvatar, uint typeId, MasterClass.GRADE grade, uint pattern)
	{
		var driver = SingletonBase<DataManager>.getInstance().masterAvatar;

		// Same three-level lookup, with the caller choosing the pattern.
		var class_info = driver.getClass(typeId, grade, pattern);

		return createAvatarByClass(baseAvatar, class_info);
	}

	/**
	 * @breif クラス情報からアバターを作成する
	 */
	public static AbstractCharacter.Avatar createAvatarByClass(AbstractCharacter.Avatar baseAvatar, MasterClass classInfo)
	{
		var driver = SingletonBase<DataManager>.getInstance().masterAvatar;

		// should 既存のアバター情報を変更せず、新しいインスタンスを作成したい
		var avatar = baseAvatar.Clone() as AbstractCharacter.Avatar;

		avatar.classInfo = classInfo;

		// Body and hat are looked up by the class's costume ids. An id absent from the tables
		// yields null rather than an error.
		avatar.body = driver.getCosBody(classInfo.costumeBodyId);
		avatar.hat = driver.getCosHead(classInfo.costumeHeadId);
		// An accessory id list of just { 0 } hands setAcce null.
		avatar.setAcce(driver.getAcceList(avatar.classInfo.acceIds));

		return avatar;
	}

	#region implements IDriver

	public override List<AbstractData> getDatas()
	{
		var datas = new List<AbstractData>();
		foreach (var table in _avatars)
		{
			foreach (var data in table.Values)
			{
				datas.Add(data as AbstractData);
			}
		}

		return datas;
	}

	#endregion

	#region implements IMasterDriver

	/// <summary>
	/// Clears every slot first, so a reload replaces earlier data instead of adding to it. CSVs
	/// whose name is not in UPDATES are skipped. It yields after each CSV, so a caller stepping the
	/// enumerator parses one file per step. An empty array just leaves every table cleared.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs)
	{
		foreach (var table in _avatars)
		{
			table.Clear();
		}

		foreach (var csv in csvs)
		{
			var key = csv.name;
			if (UPDATES.ContainsKey(key))
			{
				var update = (DataUpdate)UPDATES[key];
				update.update(_avatars[(int)update.dataType], csv);
			}

			yield return null;
		}
	}

	#endregion
	#region implements IResource

	/// <summary>
	/// The keys argument is not read. One path is returned per UPDATES entry, in Hashtable
	/// enumeration order; for example, MasterClass becomes Avatar/MasterClass.
	/// </summary>
	public string[] getResPaths(string[] keys)
	{
		string[] resPaths = new string[UPDATES.Count];

		int i = 0;
		foreach (string path in UPDATES.Keys)
		{
			resPaths[i++] = "Avatar/" + path;
		}

		return resPaths;
	}

	#endregion

	#region get
	/// <summary>
	/// Each list property converts its slot's values through ToValueList on every access.
	/// </summary>
	public List<MasterAvatarEye> 				eyes 				{ get { return _avatars[(int)DATA.EYE].ToValueList<MasterAvatarEye>(); } }
	public List<MasterAvatarMouth> 				mouths 				{ get { return _avatars[(int)DATA.MOUTH].ToValueList<MasterAvatarMouth>(); } }
	public List<MasterAvatarHair> 				hairs 				{ get { return _avatars[(int)DATA.HAIR].ToValueList<MasterAvatarHair>(); } }
	public List<MasterAvatarFace> 				faces 				{ get { return _avatars[(int)DATA.FACE].ToValueList<MasterAvatarFace>(); } }
	public List<MasterAvatarAccessory> 			acces 				{ get { return _avatars[(int)DATA.ACCE].ToValueList<MasterAvatarAccessory>(); } }

	public List<MasterPersonality> 				personalities 		{ get { return _avatars[(int)DATA.PERSONALITY].ToValueList<MasterPersonality>(); } }
	public List<MasterAvatarCostumeBody> 		cosBodies 			{ get { return _avatars[(int)DATA.COS_BODY].ToValueList<MasterAvatarCostumeBody>(); } }
	public List<MasterAvatarCostumeHead> 		cosHeads 			{ get { return _avatars[(int)DATA.COS_HEAD].ToValueList<MasterAvatarCostumeHead>(); } }
	public List<MasterPartsGroup> 				partsGroups 		{ get { return _avatars[(int)DATA.PARTS_GROUP].ToValueList<MasterPartsGroup>(); } }

	public List<MasterAvatarColorEye> 			colorEyes 			{ get { return _avatars[(int)DATA.COLOR_EYE].ToValueList<MasterAvatarColorEye>(); } }
	public List<MasterAvatarColorHair> 			colorHairs 			{ get { return _avatars[(int)DATA.COLOR_HAIR].ToValueList<MasterAvatarColorHair>(); } }
	public List<MasterAvatarColorSkin> 			colorSkins 			{ get { return _avatars[(int)DATA.COLOR_SKIN].ToValueList<MasterAvatarColorSkin>(); } }
	public List<MasterClass>					classes				{
		get {
			var datas = new List<MasterClass>();
			// Walks both nested levels (typeId, then grade) and collects the MasterClass of every
			// pattern into one flat list.
			foreach (Hashtable table in _avatars[(int)DATA.CLASS].Values)
			{
				foreach (Hashtable table0 in table.Values)
				{
					datas.AddRange(table0.ToValueList<MasterClass>());
				}
			}
			return datas; } }

	/// <summary>
	/// The single-item getters all go through get&lt;T&gt; and an as-cast, so an unknown id, or an
	/// entry of another type, gives null.
	/// </summary>
	public MasterAvatarEye getEye(uint id)
	{
		return this.get<AbstractData>(DATA.EYE, id) as MasterAvatarEye;
	}

	public MasterAvatarMouth getMouth(uint id)
	{
		return this.get<AbstractData>(DATA.MOUTH, id) as MasterAvatarMouth;
	}

	public MasterAvatarHair getHair(uint id)
	{
		return this.get<AbstractData>(DATA.HAIR, id) as MasterAvatarHair;
	}

	public MasterAvatarFace getFace(uint id)
	{
		return this.get<AbstractData>(DATA.FACE, id) as MasterAvatarFace;
	}

	public MasterAvatarAccessory getAcce(uint id)
	{
		return this.get<AbstractData>(DATA.ACCE, id) as MasterAvatarAccessory;
	}

	public List<MasterAvatarAccessory> getAcceList(uint[] ids)
	{
		// A lone 0 id means no accessories, so null is returned instead of a list. Otherwise one
		// entry is added per id, in order: { 3, 5 } gives the accessories for 3 and 5, with null
		// in place of any id missing from the table.
		if (ids.Length <= 1 && ids[0] == 0)
		{//0番目はnull→リストを返す必要がない
			return null;
		}
		List<MasterAvatarAccessory> acces = new List<MasterAvatarAccessory>();
		foreach(uint id in ids)
		{
			acces.Add(this.get<AbstractData>(DATA.ACCE, id) as MasterAvatarAccessory);
		}
		return acces;
	}

	public MasterPersonality getPersonality(uint id)
	{
		return this.get<AbstractData>(DATA.PERSONALITY, id) as MasterPersonality;
	}

	public MasterAvatarCostumeBody getCosBody(uint id)
	{
		return this.get<AbstractData>(DATA.COS_BODY, id) as MasterAvatarCostumeBody;
	}

	public MasterAvatarCostumeHead getCosHead(uint id)
	{
		return this.get<AbstractData>(DATA.COS_HEAD, id) as MasterAvatarCostumeHead;
	}

	public MasterPartsGroup getPartsGroup(uint id)
	{
		return this.get<AbstractData>(DATA.PARTS_GROUP, id) as MasterPartsGroup;
	}

	public MasterAvatarColorEye getColorEye(uint id)
	{
		return this.get<AbstractData>(DATA.COLOR_EYE, id) as MasterAvatarColorEye;
	}

	public MasterAvatarColorHair getColorHair(uint id)
	{
		return this.get<AbstractData>(DATA.COLOR_HAIR, id) as MasterAvatarColorHair;
	}

	public MasterAvatarColorSkin getColorSkin(uint id)
	{
		return this.get<AbstractData>(DATA.COLOR_SKIN, id) as MasterAvatarColorSkin;
	}

	public MasterClass getClass(uint type, MasterClass.GRADE grade, uint pattern = MasterClass.RANKERS_PATTERN)
	{
		// The first level is keyed by typeId, and a missing type returns null before any deeper
		// lookup.
		var tableType = this.get<Hashtable>(DATA.CLASS, type);
		if (tableType == null)
		{
			return null;
		}

		// The grade is cast to uint because the keys were parsed as uint, and a boxed enum would
		// not equal a boxed uint as a Hashtable key.
		var key0 = (uint)grade;
		if (false == tableType.ContainsKey(key0))
		{
			return null;
		}

		var table0 = tableType[key0] as Hashtable;
		// pattern is already a uint, so it matches the parsed keys of the innermost table.
		if (false == table0.ContainsKey(pattern))
		{
			return null;
		}

		return table0[pattern] as MasterClass;
	}

	/**
	 * @breif すべての部門の一位を取得する
	 */
	public List<MasterClass> getFirstRankers()
	{
		var classInfoList = new List<MasterClass>();

		// Visits every typeId, grade and pattern. The result follows Hashtable enumeration order,
		// which is not sorted; getFirstRankersSortedDispId exists for a stable order.
		foreach (DictionaryEntry pair0 in _avatars[(int)DATA.CLASS])
		{
			var table0 = pair0.Value as Hashtable;

			foreach (DictionaryEntry pair1 in table0)
			{
				var table1 = pair1.Value as Hashtable;

				foreach (DictionaryEntry pair2 in table1)
				{
					var class_info = pair2.Value as MasterClass;

					const uint FIRST_PTN = 1;
					// Only grade GRADE_1 with pattern 1 counts as first place; every other
					// combination is skipped.
					if (class_info.grade != MasterClass.GRADE.GRADE_1 || class_info.pattern != FIRST_PTN)
					{//1位以外は除外
						continue;
					}

					classInfoList.Add(class_info);
				}
			}
		}

		return classInfoList;
	}

	public List<MasterClass> getFirstRankersSortedDispId()
	{
		var classList = getFirstRankers();

		// Sorts ascending by dispId. For dispIds 3 and 5 the comparer returns -2, so the entry
		// with 3 comes first.
		classList.Sort((a, b) => (int)(a.dispId - b.dispId));

		return classList;
	}

    #endregion

	#region updates
	/// <summary>
	/// Each update function passes a key column, a parser from that column's text to a uint key,
	/// and a factory that makes an empty object of the slot's type. A non-numeric or negative key
	/// makes uint.Parse throw.
	/// </summary>
	private static void updateEyes(Hashtable outEyes, HeaderCSVObj csv)
	{
		outEyes.Update("id", 
			(key) => uint.Parse(key),
			(h, r, key) => new MasterAvatarEye(),
			csv);
	}

	private static void updateMouths(Hashtable outMouths, HeaderCSVObj csv)
	{
		outMouths.Update("id", 
			(key) => uint.Parse(key),
			(h, r, key) => new MasterAvatarMouth(),
			csv);
	}

	private static void updateHairs(Hashtable outHairs, HeaderCSVObj csv)
	{
		outHairs.Update("id", 
			(key) => uint.Parse(key),
			(h, r, key) => new MasterAvatarHair(), 
			csv);
	}

	private static void updateHairMUniqueShapes(Hashtable outHairs, HeaderCSVObj csv)
	{
		// Shares the HAIR slot with updateHairs but takes its key from the avatarHairId column, so
		// these rows are addressed by the hair id they belong to.
		outHairs.Update("avatarHairId", 
			(key) => uint.Parse(key),
			(h, r, key) => new MasterAvatarHair(), 
			csv);
	}

	private static void updateHairFUniqueShapes(Hashtable outHairs, HeaderCSVObj csv)
	{
		outHairs.Update("avatarHairId", 
			(key) => uint.Parse(key),
			(h, r, key) => new MasterAvatarHair(), 
			csv);
	}

	private static void updateFaces(Hashtable outFaces, HeaderCSVObj csv)
	{
		outFaces.Update("id", 
			(key) => uint.Parse(key),
			(h, r, key) => new MasterAvatarFace(), 
			csv);
	}

	private static void updateAcces(Hashtable outAcce, HeaderCSVObj csv)
	{
		outAcce.Update("id", 
			(key) => uint.Parse(key),
			(h, r, key) => new MasterAvatarAccessory(), 
			csv);
	}


	private static void updatePersonalities(Hashtable outPersonalities, HeaderCSVObj csv)
	{
		outPersonalities.Update("id",
			(key) => uint.Parse(key),
			(h, r, key) => new MasterPersonality(),
			csv);
	}

	private static void updateCosBodies(Hashtable outCosBodies, HeaderCSVObj csv)
	{
		outCosBodies.Update("id",
			(key) => uint.Parse(key),
			(h, r, key) => new MasterAvatarCostumeBody(),
			csv);
	}

	private static void updateCosHeads(Hashtable outCosHeads, HeaderCSVObj csv)
	{
		outCosHeads.Update("id",
			(key) => uint.Parse(key),
			(h, r, key) => new MasterAvatarCostumeHead(),
			csv);
	}

	private static void updateCosHeadMUniqueOffsets(Hashtable outCosHeads, HeaderCSVObj csv)
	{
		// Shares the COS_HEAD slot with updateCosHeads, keyed by the costumeHeadId column instead
		// of id.
		outCosHeads.Update("costumeHeadId", 
			(key) => uint.Parse(key),
			(h, r, key) => new MasterAvatarCostumeHead(),
			csv);
	}

	private static void updateCosHeadFUniqueOffsets(Hashtable outCosHeads, HeaderCSVObj csv)
	{
		outCosHeads.Update("costumeHeadId", 
			(key) => uint.Parse(key),
			(h, r, key) => new MasterAvatarCostumeHead(),
			csv);
	}

	private static void updatePartsGroups(Hashtable outPartsGroups, HeaderCSVObj csv)
	{
		outPartsGroups.Update("id",
			(key) => uint.Parse(key),
			(h, r, key) => new MasterPartsGroup(),
			csv);
	}

	private static void updateColorEyes(Hashtable outColorEyes, HeaderCSVObj csv)
	{
		outColorEyes.Update("id",
			(key) => uint.Parse(key),
			(h, r, key) => new MasterAvatarColorEye(),
			csv);
	}

	private static void updateColorHairs(Hashtable outColorHairs, HeaderCSVObj csv)
	{
		outColorHairs.Update("id",
			(key) => uint.Parse(key),
			(h, r, key) => new MasterAvatarColorHair(),
			csv);
	}

	private static void updateColorSkins(Hashtable outColorSkins, HeaderCSVObj csv)
	{
		outColorSkins.Update("id",
			(key) => uint.Parse(key),
			(h, r, key) => new MasterAvatarColorSkin(),
			csv);
	}

	private static void updateClass(Hashtable outClasses, HeaderCSVObj csv)
	{
		outClasses.Clear();
		// The three key columns are parsed in order into typeId, grade and pattern, giving the
		// nested table that getClass, classes and getFirstRankers walk. A row with typeId 2, grade
		// 1 and pattern 1 is read back as table[2][1][1].
		outClasses.Update<uint>(new string[] { "typeId", "grade", "pattern" },
			(keys) =>
			{
				var res = new uint[keys.Length];

				for (int i = 0; i < keys.Length; ++i)
				{
					res[i] = uint.Parse(keys[i]);
				}

				return res;
			},
			(h, r, key) => new MasterClass(),
			csv);
	}
	#endregion

	/// <summary>
	/// Shared lookup for a single id. It asserts that the slot is a DATA member, then returns null
	/// for an unknown id instead of throwing. The id is boxed as a uint, which matches keys parsed
	/// by uint.Parse. T is AbstractData for the data slots and Hashtable for the CLASS slot.
	/// </summary>
	private T get<T>(DATA dataType, uint id) where T : class
	{
		Sys.assert(System.Enum.IsDefined(typeof(DATA), dataType), "dataType is not defined in DATA.");

		var table = _avatars[(int)dataType];

		if (false == table.ContainsKey(id))
		{
			return null;
		}

		return table[id] as T;
	}
}
