/*
 * Runtime sub mission state over a MasterSubMission: current and required values, per-character
 * achievement totals and a separate top-ranker table. deserializeServerSave merges server data
 * into this state. Scalar fields are overwritten, and list entries are upserted by characterCode,
 * so a character missing from a later payload keeps its old entry.
 */
using System.Collections.Generic;

public class SubMission : AbstractMission
{
	/// <summary>
	/// Per-character total. The constructor's code becomes the dictionary key, and
	/// deserializeServerSave may overwrite the code from the same payload.
	/// </summary>
	public class CharacterAchieve : IServerSaveData
	{
		private uint _total;
		private string _characterCode = string.Empty;

		public CharacterAchieve(string characterCode)
		{
			_characterCode = characterCode;
		}
		public string characterCode { get { return _characterCode; } }
		public uint total { get { return _total; } }

		public void deserializeServerSave(Dictionary<string, object> data)
		{
			DataParser.parse<string>(data, "characterCode", (string v)=> { _characterCode = v; });
			DataParser.parse<uint>(data, "total", (uint v)=> { _total = v; });
		}
	}

	private MasterSubMission _m;
	private uint _value;
	private uint _requireValue;
	private Dictionary<string, CharacterAchieve> _achieves = new Dictionary<string, CharacterAchieve>();
	private Dictionary<string, CharacterAchieve> _topRankers = new Dictionary<string, CharacterAchieve>();

	public SubMission(uint uid, MasterSubMission master)
		: base(uid)
	{
		Sys.assert(null != master, "master is null.");
		_m = master;
	}
	public MasterSubMission m { get { return _m; } }
	public uint value { get { return _value; } }
	public uint requireValue { get { return _requireValue; } }
	public Dictionary<string, CharacterAchieve> achieves { get { return _achieves; } }
	public Dictionary<string, CharacterAchieve> topRankers { get { return _topRankers; } }

	public override void deserializeServerSave(Dictionary<string, object> data)
	{
		// Base state is read first, then the sub mission fields; each field changes only when
		// DataParser.parse invokes its callback.
		base.deserializeServerSave(data);

		DataParser.parse<uint>(data, "currentValue", (uint v) => { _value = v; });
		DataParser.parse<uint>(data, "requireValue", (uint v) => { _requireValue = v; });
		DataParser.parse<List<object>>(data, "achieves", (List<object> achieves)=> {
			achieves.ForEach((object achieve)=> {
				// A direct cast: an entry that is not a Dictionary<string, object> throws
				// InvalidCastException.
				Dictionary<string, object> achieveCast = (Dictionary<string, object>)achieve;
				DataParser.parse<string>(achieveCast, "characterCode", (string characterCode) => {
					// The entry is created on first sight and then deserialized; the same
					// achieveCast feeds CharacterAchieve, which reads characterCode and total from
					// it.
					if( false == _achieves.ContainsKey(characterCode) ) {
						_achieves.Add(characterCode, new CharacterAchieve(characterCode));
					}
					_achieves[characterCode].deserializeServerSave(achieveCast);
				});
			});
		});
		DataParser.parse<List<object>>(data, "topRankers", (List<object> topRankers)=> {
			topRankers.ForEach((object achieve)=> {
				Dictionary<string, object> achieveCast = (Dictionary<string, object>)achieve;
				DataParser.parse<string>(achieveCast, "characterCode", (string characterCode) => {
					// The same upsert as for achieves but into a separate dictionary, so one
					// character can appear in both with different totals.
					if( false == _topRankers.ContainsKey(characterCode) ) {
						_topRankers.Add(characterCode, new CharacterAchieve(characterCode));
					}
					_topRankers[characterCode].deserializeServerSave(achieveCast);
				});
			});
		});
	}
}
