/*
 * Runtime mission state built over a MasterMission. It merges server save data into sub missions
 * keyed by appear id and into a single Eliminator. Sub missions and the eliminator are created on
 * the first save entry that names them, with their master rows resolved through the DataManager
 * singleton. Later entries update those same objects.
 */
using System.Collections.Generic;
using System.Linq;

public class Mission : AbstractMission
{
	private MasterMission _m;
	private Eliminator _eliminator;
	/// <summary>
	/// Keyed by subMissionAppearId, not by the master subMissionId, so two appearances of one
	/// master sub mission are separate entries.
	/// </summary>
	private Dictionary<uint, SubMission> _subMissions = new Dictionary<uint, SubMission>();

	public Mission(
		uint uid,
		MasterMission master)
		: base(uid)
	{
		Sys.assert(null != master, "master is null.");
		_m = master;
	}

	public MasterMission m { get { return _m; } }
	public Eliminator eliminator { get { return _eliminator; } }

	public override void deserializeServerSave(Dictionary<string, object> data)
	{
		base.deserializeServerSave(data);

		DataManager dm = SingletonBase<DataManager>.getInstance();
		DataParser.parse<List<object>>(data, "subMissions", (List<object> subMissionSaves)=> {
			subMissionSaves.ForEach((object subMissionSave)=> {
				Dictionary<string, object> subMissionSaveCast = (Dictionary<string, object>)subMissionSave;
				DataParser.parse<uint>(subMissionSaveCast, "subMissionAppearId", (uint uid)=> {
					// A new uid builds its SubMission from master data before the shared
					// deserialize call below; a known uid is updated in place.
					if ( false == _subMissions.ContainsKey(uid) ) {
						DataParser.parse<uint>(subMissionSaveCast, "subMissionId", (uint subMissionId)=> {
							MasterSubMission subMission = dm.masterMission.getSubMission(subMissionId);
							_subMissions.Add(uid, new SubMission(uid, subMission));
						});
					}
					_subMissions[uid].deserializeServerSave(subMissionSaveCast);
				});
			});
		});

		DataParser.parse<List<object>>(data, "eliminators", (List<object> eliminatorsSave)=> {
			foreach(Dictionary<string, object> eliminatorSave in eliminatorsSave) {
				// Only the first entry creates the eliminator; every entry in the list, that one
				// included, is then deserialized into the same object.
				if( null == _eliminator ) {
					DataParser.parse<uint>(eliminatorSave, "appearId", (uint uid)=> {
						DataParser.parse<uint>(eliminatorSave, "enemyId", (uint enemyId)=> {
							// The as cast yields null when the enemy master is not a
							// MasterEliminator, and that null is then passed to the Eliminator
							// constructor.
							MasterEliminator master = dm.masterEnemy.get(enemyId) as MasterEliminator;
							_eliminator = new Eliminator(uid, master);
						});
					});
				}
				_eliminator.deserializeServerSave(eliminatorSave);
			}
		});
	}

	public SubMission findSubMission(uint subMissionUid)
	{
		if ( false == _subMissions.ContainsKey(subMissionUid) ) {
			return null;
		}
		return _subMissions[subMissionUid];
	}

	public List<SubMission> getAllSubMissions()
	{
		return _subMissions.ToValueList();
	}

	public SubMission getCurrentSubMission()
	{
		if( null == _subMissions || 0 >= _subMissions.Count ) {
			return null;
		}

		// Copies the values in the dictionary's enumeration order and returns the last one, which
		// is the entry treated as current.
		List<SubMission> nextSubMissions = new List<SubMission>();
		foreach(SubMission subMission in _subMissions.Values) {
			nextSubMissions.Add(subMission);
		}

		///Get lastest sub mission.
		return nextSubMissions.Last<SubMission>();
	}

	private void addEliminator(uint appearId, Dictionary<string, object> response)
	{
		// Uses the returning overload of DataParser.parse and replaces any existing eliminator
		// unconditionally.
		uint enemyId = DataParser.parse<uint>(response, "enemyId");
		DataManager dm = SingletonBase<DataManager>.getInstance();
		MasterEliminator master = dm.masterEnemy.get(enemyId) as MasterEliminator;
		Eliminator eliminator = new Eliminator(appearId, master);
		_eliminator = eliminator;
	}
}
