/*
 * Holds one dungeon's server state: its appearance window, floors, groups, missions and hero data.
 * deserializeServerSave fills or updates these from a server dictionary, creating floors and
 * groups on first sight and delegating each entry to its own deserializer. serializeLocalSave and
 * deserializeLocalSave persist only the floor data under a local appear id. When the server's
 * appear id differs from the local one, the local floor data is dropped or the floors' release
 * flags are reset. Floors are looked up by numeric id, and "next floor" means id plus one.
 */
using System.Collections.Generic;

using UnityEngine;

public class Dungeon : AbstractData
    , ILocalSaveData
    , IServerSaveData
{
    //--------------------------------------------------------------------------------
    // static
    //--------------------------------------------------------------------------------
    public const uint INVALID_APPEAR_ID = 0;
    public const uint INVALID_GROUP_ID = 0;

    //--------------------------------------------------------------------------------
    // member
    //--------------------------------------------------------------------------------
    MasterDungeon              _m;
    /// <summary>
    /// _appearId comes from the server. _localAppearId is the appear id the locally saved floor
    /// data belongs to. INVALID_APPEAR_ID (0) means none.
    /// </summary>
    uint                       _appearId;
    uint                       _localAppearId = 0;
    /// <summary>
    /// Keys are boxed uint ids, so lookups must pass uint values (e.g. 1u), not int.
    /// </summary>
    System.Collections.Hashtable _floors = new System.Collections.Hashtable();
    System.Collections.Hashtable _groups = new System.Collections.Hashtable();
    /// <summary>
    /// All three times start at construction time. Until server data arrives, isNotice and isAppear
    /// are false and isClosed is true.
    /// </summary>
    System.DateTime            _noticeTime = TimeManager.getInstance().now();
    System.DateTime            _startTime  = TimeManager.getInstance().now();
    System.DateTime            _closeTime  = TimeManager.getInstance().now();
    /// <summary>
    /// Keyed by missionAppearId, not by the master mission id.
    /// </summary>
    System.Collections.Hashtable _missions = new System.Collections.Hashtable();

    HeroDungeon _heroDungeon = new HeroDungeon();

    //--------------------------------------------------------------------------------
    // accessor
    //--------------------------------------------------------------------------------
    public MasterDungeon m { get { return _m; } }
    public uint       appearId { get { return _appearId; } }
    public System.DateTime noticeTime { get { return _noticeTime; } }
    public System.DateTime startTime  { get { return _startTime; } }
    public System.DateTime closeTime  { get { return _closeTime; } }
    /// <summary>
    /// 予告状態か
    /// </summary>
    public bool    isNotice { get {
        // With notice 10:00, start 12:00 and close 18:00: isNotice is true from 10:00 up to 12:00,
        // isAppear from 12:00 up to 18:00, and isClosed from 18:00 on. Each end bound is
        // exclusive.
        System.DateTime now = TimeManager.getInstance().now();
        return _noticeTime <= now && now < _startTime;
    } }
    /// <summary>
    /// 出現中か
    /// </summary>
    public bool    isAppear { get {
        System.DateTime now = TimeManager.getInstance().now();
        return _startTime <= now && now < _closeTime;
    } }
    /// <summary>
    /// 終了しているか
    /// </summary>
    public bool    isClosed { get {
        System.DateTime now = TimeManager.getInstance().now();
        return _closeTime <= now;
    } }

    public HeroDungeon heroDungeon {
        get { return _heroDungeon; } 
    }

    //--------------------------------------------------------------------------------
    // instance method
    //--------------------------------------------------------------------------------
    public Dungeon( MasterDungeon master )
    {
        Sys.assert( master != null, "master is null." );
        _m = master;
    }

    // IServerSaveData
    public void deserializeServerSave( Dictionary<string, object> data )
    {
        DataParser.parse<uint>( data, "appearId", (uint appearId) => { 
            _appearId = appearId;
        });
        DataParser.parse<string>( data, "noticeTime", (string noticeTime) => { 
            _noticeTime = TimeManager.getInstance().parse( noticeTime );
        });
        DataParser.parse<string>( data, "startTime", (string startTime) => { 
            _startTime  = TimeManager.getInstance().parse( startTime );
        });
        DataParser.parse<string>( data, "closeTime", (string closeTime) => { 
            _closeTime  = TimeManager.getInstance().parse( closeTime );
        });

        // This must be computed before the next line overwrites _localAppearId with the server id.
        bool isChangedAppearId = _localAppearId != _appearId;

        _localAppearId = _appearId;
        DataParser.parse<List<object>>( data, "floors", (List<object> floors) => {
            foreach( Dictionary<string, object> floor in floors) {
                DataParser.parse<uint>( floor, "floorId", (uint floorId) => {
                    // Floors are only added, never removed, so floors missing from this payload
                    // keep their previous state.
                    if( !_floors.ContainsKey( floorId ) )
                    {
                        _floors.Add( floorId, new DungeonFloor( floorId ) );
                    }
                    DungeonFloor dungeonFloor = getFloor( floorId );
                    dungeonFloor.deserializeServerSave( floor );

                });
            }
        });

        // This runs after the floors loop, so floors created in this call are reset too.
        if( isChangedAppearId ) {
            foreach( DungeonFloor dungeonFloor in getAllFloors() ) {
                dungeonFloor.resetAllRequireReleased();
            }
        }

        DataParser.parse<List<object>>( data, "groups", (List<object> groups) => {
            foreach( Dictionary<string, object> group in groups) {
                DataParser.parse<uint>( group, "groupId", (uint groupId) => {
                    if( !_groups.ContainsKey( groupId ) )
                    {
                        addGroup( groupId );
                    }
                    getGroup( groupId ).deserializeServerSave( group );
                });
            }
        });

        MasterMissionDriver md = DataManager.getInstance().masterMission;
        DataParser.parse<List<object>>( data, "missions", (List<object> missions) => {
            // Missions are rebuilt wholesale, but only when the callback runs, so otherwise the
            // old missions stay.
            _missions.Clear();
            foreach( Dictionary<string, object> missionSave in missions) {
                uint missionAppearId = DataParser.parse<uint>( missionSave, "missionAppearId" );
                uint missionId       = DataParser.parse<uint>( missionSave, "missionId" );
                MasterMission masterMission = md.getMission( missionId );
                Mission mission = new Mission( missionAppearId, masterMission );
                mission.deserializeServerSave( missionSave );

                _missions.Add( missionAppearId, mission );
            }
        });

        DataParser.parse<Dictionary<string, object>>( data, "hero", (Dictionary<string, object> heroDungeon) => { 
            // Re-creates the hero data if it has been nulled, before deserializing into it.
            if( _heroDungeon == null )
                _heroDungeon = new HeroDungeon();

            _heroDungeon.deserializeServerSave( heroDungeon );
        });
    }

    // ILocalSaveData
    public void serializeLocalSave( Dictionary<string, object> dstData )
    {
        // Saves the local appear id, not the server one, so deserializeLocalSave can tell which
        // appearance the floor data belongs to.
        dstData[ "appearId" ] = _localAppearId;

        Dictionary<string, object> floors = new Dictionary<string, object>();
        System.Collections.ICollection col = _floors.Values;
        foreach( DungeonFloor dungeonFloor in col ) {
            // Each floor is stored under its id as a decimal string; deserializeLocalSave turns it
            // back with uint.Parse.
            LocalSaveDataManager.serializeChild( floors, dungeonFloor.floorId.ToString(), dungeonFloor );
        }
        dstData[ "floors" ] = floors;
    }

    // ILocalSaveData
    public void deserializeLocalSave( Dictionary<string, object> srcData )
    {
        // A missing key yields INVALID_APPEAR_ID, and the early return then skips all floor data.
        _localAppearId = DataParser.parse( srcData, "appearId", Dungeon.INVALID_APPEAR_ID );
        if( _localAppearId == Dungeon.INVALID_APPEAR_ID) {
            return;
        }
        // If the server id is already known and differs, the saved floors belong to an earlier
        // appearance. They are not loaded, and the local id adopts the server id.
        if( _appearId != Dungeon.INVALID_APPEAR_ID && _appearId != _localAppearId ) {
            _localAppearId = _appearId;
            return;
        }

        DataParser.parse<Dictionary<string, object>>( srcData, "floors", ( Dictionary<string, object> floors ) => { 
            foreach( KeyValuePair<string, object> floor in floors ) {
                uint floorId = uint.Parse( floor.Key );

                if( !_floors.ContainsKey( floorId ) )
                {
                    _floors.Add( floorId, new DungeonFloor( floorId ) );
                }
                getFloor( floorId ).deserializeLocalSave( floor.Value as Dictionary<string, object> );
            }
        });
    }

    public DungeonFloor getFloor( uint floorId )
    {
        // Callers must check that the id exists first; getNextFloor(uint) does this with
        // ContainsKey.
        Sys.assert( _floors.ContainsKey( floorId ), "unknown floorId. " + floorId );

        return (DungeonFloor)_floors[ floorId ];
    }

    public DungeonFloor getNextFloor( uint curFloorId )
    {
        // For example, floor 3 gives id 4; null is returned if floor 4 was never loaded.
        uint nextFloorId = getNextFloorId( curFloorId );
        if( !_floors.ContainsKey( nextFloorId ) )
        {
            return null;
        }

        return getFloor( nextFloorId );
    }

    public uint getNextFloorId( uint curFloorId )
    {
        return curFloorId + 1;
    }
    
    public DungeonFloor[] getAllFloors()
    {
        // Returns a new array, so callers can't change _floors through it. The order follows
        // Hashtable enumeration, not floor id.
        DungeonFloor[] floors = new DungeonFloor[ _floors.Count ];
        _floors.Values.CopyTo( floors, 0 );
        return floors;
    }

    public DungeonGroup getGroup( uint groupId )
    {
        Sys.assert( _groups.ContainsKey( groupId ), "unknown groupId. " + groupId );

        return (DungeonGroup)_groups[ groupId ];
    }

    public DungeonGroup[] getAllGroups()
    {
        DungeonGroup[] groups = new DungeonGroup[ _groups.Count ];
        _groups.Values.CopyTo( groups, 0 );
        return groups;
    }

    public Mission getMission( uint missionId ) {
        // The key is the missionAppearId used when loading missions, not the master mission id.
        return _missions.ContainsKey( missionId) ? _missions[missionId] as Mission : null;
    }

    //現在進行中のミッションを取得します。
    public Mission getCurrentMission() {

        // If several missions are in PROGRESS, which one comes back depends on Hashtable
        // enumeration order.
        foreach (Mission mission in _missions.Values) {
            if (mission.state == AbstractMission.STATE.PROGRESS) {
                return mission;
            }
        }

        return null;
    }
    //現在のフロアから、次のフロアを取得する処理
    public DungeonFloor getNextFloor(DungeonFloor curFloor = null) {
        //現在のフロアがnullの場合。
        if (curFloor == null) {
            // A null floor means the start, taken to be floor 1u. The result is null if floor 1 is
            // absent.
            return _floors[1u] as DungeonFloor;
        }
        
        // This assumes floor ids run contiguously from 1. With 5 floors, floor 4 yields floor 5,
        // and floor 5 yields null because 6 > 5.
        if(curFloor.floorId+1 <= _floors.Count ) {
            return _floors[curFloor.floorId+1] as DungeonFloor;
        }
        return null;
    }
    
    /// 新しいグループを追加します。
    void addGroup( uint groupId )
    {
        // Hashtable.Add throws on a duplicate key, so callers check ContainsKey first.
        _groups.Add( groupId, new DungeonGroup( groupId ) );
    }
}
