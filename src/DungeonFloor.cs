/*
 * Holds one dungeon floor: its points, the links between them, decorations, intro and outro
 * messages, and release requirements. deserializeServerSave rebuilds points, links, decorations
 * and messages from server data. After both points and links are loaded, it wires links into the
 * points' connections. Messages are grouped by message id and page, then split into first-display
 * and random intro and outro pools. Only the requirements are saved locally, keyed by requirement
 * type, so local release progress survives alongside server data.
 */
using System.Collections.Generic;

public class DungeonFloor
    : AbstractData
    , ILocalSaveData
    , IServerSaveData
{
    public const uint INVALID_FLOOR_ID = 0;

    //メンバ
    private uint _floorId;
    private uint[] _startPoints;
    private string _timestamp;
    private System.Collections.Hashtable _points = new System.Collections.Hashtable();
    private System.Collections.Hashtable _links  = new System.Collections.Hashtable();
    private System.Collections.Hashtable _decorations  = new System.Collections.Hashtable();
    private string _resource = string.Empty;
    /// <summary>
    /// _firstIntro and _firstOutro hold messages flagged for first display. _intros and _outros
    /// hold the other messages by message id, to be picked at random.
    /// </summary>
    private List<AbstractDungeonMessage> _firstIntro = new List<AbstractDungeonMessage>();
    private AbstractDungeonMessage _firstOutro;
    private Dictionary<uint, List<AbstractDungeonMessage>> _intros = new Dictionary<uint, List<AbstractDungeonMessage>>();
    private Dictionary<uint, AbstractDungeonMessage> _outros = new Dictionary<uint, AbstractDungeonMessage>();

    /// <summary>
    /// Keyed by AbstractMasterDungeonRequire.REQUIRE_TYPE, with at most one DungeonRequire per
    /// type.
    /// </summary>
    private System.Collections.Hashtable _requires = new System.Collections.Hashtable();

    //--------------------------------------------------------------------------------
    // constructor
    //--------------------------------------------------------------------------------
    public DungeonFloor( uint floorId )
    {
        Sys.assert( floorId != INVALID_FLOOR_ID, "floor id is invalid." );
        _floorId = floorId;
    }

    //アクセサ
    public uint floorId { 
        get { return _floorId; }
    }

    public uint[] startPoints
    {
        get { return _startPoints; }
    }

    public string timestamp
    {
        get { return _timestamp; }
    }

    public string resource
    {
        get { return _resource; }
    }

    public List<AbstractDungeonMessage> firstIntro
    {
        get { return _firstIntro; }
    }
    
    public AbstractDungeonMessage firstOutro
    {
        get { return _firstOutro; }
    }

    // IServerSaveData
    public void deserializeServerSave( Dictionary<string, object> data )
    {
        uint floorId = DataParser.parse<uint>( data, "floorId" );
        // A record meant for another floor is ignored entirely.
        if( _floorId != floorId )
        {
            return;
        }

        DataParser.parse<string>( data, "timestamp", (string v) => { _timestamp = v; } );
        
        // This flag is set when any point or link object is created, so connections are rebuilt
        // only when the graph changed.
        bool isNeedSetLinkToPoint = false;
        
        DataParser.parse<List<object>>( data, "points", (List<object> pointSaves) => {
            // Points are cleared first, so every point in the list becomes a new object and the
            // flag is set whenever the list is non-empty.
            _points.Clear();
            foreach( Dictionary<string, object> pointSave in pointSaves )
            {
                uint pointId = DataParser.parse<uint>( pointSave, "pointId" );
                if( !_points.ContainsKey( pointId ) )
                {
                    isNeedSetLinkToPoint = true;
                    _points.Add( pointId, new DungeonPoint( pointId ) );
                }
                getPoint( pointId ).deserializeServerSave( pointSave );
            }
        });
        
        DataParser.parse<List<object>>( data, "links", (List<object> linkSaves) => {
            _links.Clear();
            foreach( Dictionary<string, object> linkSave in linkSaves )
            {
                uint linkId = DataParser.parse<uint>( linkSave, "linkId" );
                if( !_links.ContainsKey( linkId ) )
                {
                    isNeedSetLinkToPoint = true;
                    _links.Add( linkId, new DungeonLink( linkId ) );
                }
                getLink( linkId ).deserializeServerSave( linkSave );
            }
        });
        
        // Connections are wired only after both points and links are loaded, because links refer
        // to points by id.
        if( isNeedSetLinkToPoint ) {
            setLinkToPoint();
        }

        DataParser.parse<List<object>>( data, "decorations", (List<object> decorationSaves) => { 
            _decorations.Clear();
            foreach( Dictionary<string, object> decorationSave in decorationSaves ) {
                uint decorationId = DataParser.parse<uint>( decorationSave, "decorationId" );
                if( !_decorations.ContainsKey( decorationId ) ) {
                    _decorations.Add( decorationId, new DungeonDecoration( decorationId ) );
                }
                getDecoration( decorationId ).deserializeServerSave( decorationSave );
            }
        });

        // Pages are grouped by message id, then by page number, before they are sorted into intros
        // and outros.
        Dictionary<uint, Dictionary<uint, DungeonMessage>> tmpMessages = new Dictionary<uint, Dictionary<uint, DungeonMessage>>();
        DataParser.parse<List<object>>( data, "messages", (List<object> messageSaves) => {
            // The clears run inside the callback, so the old message pools survive when this
            // callback doesn't run.
            _firstIntro.Clear();
            _intros.Clear();
            _firstOutro = null;
            _outros.Clear();
            foreach( Dictionary<string, object> messageSave in messageSaves ) {
                uint messageId = DataParser.parse<uint>( messageSave, "messageId" );
                if( !tmpMessages.ContainsKey( messageId ) ) {
                    tmpMessages.Add( messageId, new Dictionary<uint, DungeonMessage>() );
                }
                Dictionary<uint, DungeonMessage> messageDic = tmpMessages[ messageId ];

                uint pageNo = DataParser.parse<uint>( messageSave, "pageNo" );
                if( !messageDic.ContainsKey( pageNo ) )
                {
                    messageDic.Add( pageNo, new DungeonMessage() );
                }

                // Repeated records with the same message id and page number deserialize into the
                // same object.
                tmpMessages[ messageId ][ pageNo ].deserializeServerSave( messageSave );
            }
        });
        
        foreach( Dictionary<uint, DungeonMessage> messageDic in tmpMessages.Values )
        {
            foreach( DungeonMessage message in messageDic.Values )
            {
                switch( message.type ) {
                case AbstractDungeonMessage.TYPE.INTRO:
                    // First-display intros all go into one list, kept in the order the grouping
                    // dictionaries enumerate them; only the per-id intro lists are sorted below.
                    if( message.firstDispFlg )
                    {
                        _firstIntro.Add( message );
                    } else {
                        if( !_intros.ContainsKey( message.messageId ) ) {
                            _intros.Add( message.messageId, new List<AbstractDungeonMessage>() );
                        }
                        
                        _intros[ message.messageId ].Add(message);
                    }
                    break;
                case AbstractDungeonMessage.TYPE.OUTRO:
                    if( message.firstDispFlg )
                    {
                        _firstOutro = message;
                    } else {
                        if( !_outros.ContainsKey( message.messageId ) ) {
                            _outros.Add( message.messageId, message );
                        } else {
                            // Only one outro is kept per message id, so the last page processed
                            // replaces earlier ones.
                            _outros[ message.messageId ] = message; 
                        }
                    }
                    break;
                default:
                    Sys.assert( false, "unknown message type. floorId = " + floorId + " : message type = ");
                    break;
                }
            }
        }

        // Orders each intro list by ascending page number; for example, pages 3, 1, 2 become 1, 2,
        // 3.
        foreach( List<AbstractDungeonMessage> messageList in _intros.Values )
        {
            messageList.Sort((AbstractDungeonMessage a, AbstractDungeonMessage b) => {
                return (int)(a.pageNo - b.pageNo);
            });
        }

        // Requirements aren't cleared; each type is created once and updated on later calls.
        DataParser.parse<List<object>>( data, "requirements", (List<object> requires) => { 
            foreach( Dictionary<string, object> require in requires ) {
                DataParser.parse<uint>( require, 
                                        "requireType", 
                                        (uint requireTypeUInt) => {
                                                AbstractMasterDungeonRequire.REQUIRE_TYPE type 
                                                     = (AbstractMasterDungeonRequire.REQUIRE_TYPE)requireTypeUInt; 
                                                
                                                if( !_requires.ContainsKey( type ) ) {
                                                    addRequire( type );
                                                }
                                                
                                                getRequire( type ).deserializeServerSave( require );
                                        });
            }
        });


        DataParser.parse<string>(data, "resource", (string v) => { _resource = v; });
    }

    // ILocalSaveData
    public void serializeLocalSave( Dictionary<string, object> dstData )
    {
        Dictionary<string, object> saveRequires = new Dictionary<string, object>();
        getRequires().ForEach( (DungeonRequire require ) => {
             // The key is the numeric value of the requirement type as a string, which
             // deserializeLocalSave parses back with uint.Parse.
             string key = ((uint)require.requireType).ToString();
             LocalSaveDataManager.serializeChild( saveRequires, key, require ); 
        });

        dstData[ "requires" ] = saveRequires;
    }

    // ILocalSaveData
    public void deserializeLocalSave( Dictionary<string, object> srcData )
    {
        DataParser.parse<Dictionary<string, object>>( srcData, 
                                                      "requires",
                                                      ( Dictionary<string, object> requires ) => {
                        foreach( KeyValuePair<string, object> leaveRequire in requires ) {
                       	AbstractMasterDungeonRequire.REQUIRE_TYPE type 
                               = (AbstractMasterDungeonRequire.REQUIRE_TYPE)uint.Parse( leaveRequire.Key );
                            if( !_requires.ContainsKey( type ) ) {
                           	   addRequire( type );
                            }
                            getRequire( type ).deserializeLocalSave( leaveRequire.Value as Dictionary<string, object> );
                        }
        });
    }

    //各フロアーが持つrelease情報をリセットする。
    public void resetAllRequireReleased() {
        // Dungeon calls this when the server appear id changes, clearing release progress on every
        // requirement.
        getRequires().ForEach( (DungeonRequire require) => { require.resetReleased(); });
    }

    public DungeonRequire getRequire( AbstractMasterDungeonRequire.REQUIRE_TYPE requireType )
    {
        Sys.assert( _requires.ContainsKey( requireType ), "unknown requireType. " + requireType );

        return (DungeonRequire)_requires[ requireType ];
    }

    public List<DungeonRequire> getRequires()
    {
        List<DungeonRequire> requires = new List<DungeonRequire>();
        // The list is a new copy, so callers can't add to or remove from _requires through it.
        foreach( DungeonRequire require in _requires.Values ) {
            requires.Add( require );
        }

        return requires;
    }

    public DungeonPoint getPoint( uint pointId )
    {
        Sys.assert( _points.ContainsKey( pointId ), "unknown pointId. " + pointId );

        return _points[ pointId ] as DungeonPoint;
    }

    public DungeonLink getLink( uint linkId )
    {
        Sys.assert( _links.ContainsKey( linkId ), "unknown linkId. " + linkId );

        return _links[ linkId ] as DungeonLink;
    }

    public DungeonDecoration getDecoration( uint decorationId )
    {
        Sys.assert( _decorations.ContainsKey( decorationId ), "unknown decorationId. " + decorationId );

        return _decorations[decorationId] as DungeonDecoration;
    }

    public List<DungeonPoint> getPointsByTag( string tag ) {
        var list = new List<DungeonPoint>();

        // An exact, case-sensitive string match; a point with no tag only matches a null tag.
        foreach( DungeonPoint point in _points.Values ) {
            if( point.tag != tag ) { continue; }

            list.Add( point );
        }

        return list;
    }

    public Dictionary< uint, DungeonPoint > getAllPoints()
    {
        return _points.ToDictionary< uint, DungeonPoint >();
    }

    public Dictionary< uint, DungeonLink > getAllLinks()
    {
        return _links.ToDictionary< uint, DungeonLink >(); 
    }
    
    public Dictionary< uint, DungeonDecoration > getAllDecorations()
    {
        if( _decorations == null ) {
            return null;
        }
        return _decorations.ToDictionary< uint, DungeonDecoration >();
    }
    
    public Dictionary< uint, DungeonLink > getLinksByPoints( List<DungeonPoint> points )
    {
        Dictionary< uint, DungeonLink > links = new Dictionary< uint, DungeonLink >();
        // A link shared by two given points is added only once, deduplicated by linkId.
        points.ForEach( (DungeonPoint point) => {
            point.forEachConnections( (DungeonPoint.Connection connection) => {
                if( links.ContainsKey( connection.link.linkId ) )
                {
                    return false;
                }
            
                links.Add( connection.link.linkId, connection.link );
                return false;
            });
        });
        return links;
    }   
    
    public Dictionary< uint, DungeonLink > getLinksByPoints( List<uint> pointIds )
    {
        Dictionary< uint, DungeonLink > links = new Dictionary< uint, DungeonLink >();
        pointIds.ForEach( (uint pointId) => {
            // getPoint asserts that each id exists on this floor.
            DungeonPoint point = getPoint( pointId );
            point.forEachConnections( (DungeonPoint.Connection connection) => {
                if( links.ContainsKey( connection.link.linkId ) )
                {
                    return false;
                }
            
                links.Add( connection.link.linkId, connection.link );
                return false;
            });
        });
        return links;
    }

    public List<AbstractDungeonMessage> getIntroWithRandom() {
        if( _intros.Count <= 0 ) {
            return null;
        }

        // Returns the stored list itself, so changes by the caller affect this floor's pool.
        return _intros[ getRandomMessageId( _intros ) ];
    }

    public AbstractDungeonMessage getOutroWithRandom() {
        if( _outros.Count <= 0 ) {
            return null;
        }

        return _outros[ getRandomMessageId( _outros ) ];
    }

    private void addRequire( AbstractMasterDungeonRequire.REQUIRE_TYPE requireType )
    {
        DungeonRequire require = new DungeonRequire( requireType );
        _requires.Add( requireType, require );
    }

    uint getRandomMessageId<T>( Dictionary<uint, T> list ) {
        List<uint> tmp = new List<uint>();

        foreach( KeyValuePair<uint, T> kv in list ) {
            tmp.Add( kv.Key );
        }

        // Random.Range with ints excludes the upper bound, so with 3 ids idx is 0, 1 or 2. Callers
        // return early on an empty dictionary, so tmp is never empty here.
        int idx = UnityEngine.Random.Range( 0, tmp.Count );

        return tmp[ idx ];
    }

    //それぞれのポイントが持つConnectionの情報をセットします。
    void setLinkToPoint() {

        // Every point's connections are reinitialized before links are re-added, so the rebuild
        // starts from each point's initial state.
        foreach( DungeonPoint point in _points.Values ) {
            point.initConnections();
        }

        foreach( DungeonLink link in _links.Values ) {
            // Both endpoints must exist among the loaded points; otherwise the assertion fires.
            Sys.assert( _points.ContainsKey( link.fromPointId ), "Invalid key in points. key : " + link.fromPointId );
            Sys.assert( _points.ContainsKey( link.toPointId ), "Invalid key in points. key : " + link.toPointId );
            DungeonPoint fromPoint = ( _points[ link.fromPointId ] as DungeonPoint );
            DungeonPoint toPoint   = ( _points[ link.toPointId ] as DungeonPoint );

            switch( link.type ) {
            // An ordinary link connects both ways, so each endpoint lists the other.
            case DungeonLink.TYPE.NONE:
                fromPoint.addConnection( link, toPoint );
                toPoint.addConnection( link, fromPoint );
                break;
            case DungeonLink.TYPE.GOAL:
                // A goal link connects only from its source point, and its target is null.
                fromPoint.addConnection( link, null );
                break;
            default:
                Sys.assert(false, "Unknown type : " + link.type );
                break;
            }
        }
    }
}
