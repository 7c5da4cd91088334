/*
 * Describes one decorative object placed on a floor, with its id, resource path and position. Data
 * comes either from a server record via deserializeServerSave or directly through create.
 */
using System.Collections.Generic;

using UnityEngine;

public class DungeonDecoration
    : AbstractData
    , IServerSaveData
{
    public const uint INVALID_DECORATION_ID = 0;
    
    uint _decorationId;

    string _resPath;

    Vector3 _pos = Vector3.zero;
    
    //--------------------------------------------------------------------------------
    // constructor
    //--------------------------------------------------------------------------------
    public DungeonDecoration( uint decorationId )
    {
        Sys.assert( decorationId != INVALID_DECORATION_ID, "decoration id is invalid." );
        _decorationId = decorationId;
    }
    
    public uint decorationId { get { return _decorationId; } }
    /// posの値を取得します。
    public Vector3 pos { get { return _pos; }}
    /// リソースパスを取得します。
    public string resPath { get { return _resPath; } }

    // IServerSaveData
    public void deserializeServerSave( Dictionary<string, object> data )
    {
        uint decorationId = DataParser.parse<uint>( data, "decorationId" );
        // A record for a different decoration is ignored, leaving this object unchanged.
        if( _decorationId != decorationId ) {
            return;
        }

        DataParser.parse<string>( data, "resourcePath", (string v) => { _resPath = v; } );
        // Each axis is assigned on its own. Any axis not set here keeps its previous value, which
        // starts at zero.
        DataParser.parse<float >( data, "posX",         (float  v) => { _pos.x = v; } );
        DataParser.parse<float >( data, "posY",         (float  v) => { _pos.y = v; } );
        DataParser.parse<float >( data, "posZ",         (float  v) => { _pos.z = v; } );
    }

    /// デコレーション情報を作成します。
    public static DungeonDecoration create(uint decorationId, Vector3 pos, string resPath) {

        // The object initializer can set private fields because it runs inside the class, so
        // create needs no server record.
        return new DungeonDecoration(decorationId) {
                _pos = pos,
                _resPath = resPath
        };
    }
}
