/*
 * Holds one ranker row from master CSV data: id, name and model name come from deserializeMaster,
 * while the words list is the reference handed to the constructor.
 */
using System.Collections.Generic;

public class MasterExRanker : AbstractData, IMasterData {
    public const uint INVALID_EX_RANKER_ID = 0;

    uint _id = 0;
    string _name = string.Empty;
    string _modelDataName = string.Empty;
    /// <summary>
    /// Null only if the constructor receives null, since deserializeMaster never assigns it.
    /// </summary>
    List<MasterExRankerWords> _words = null;

    public MasterExRanker(List<MasterExRankerWords> words)
    {
        _words = words;
    }

    public uint id {
        get { return _id; }
    }
    public string name {
        get { return this._name; }
    }
    public string modelDataName
    {
        get { return this._modelDataName; }
    }
    public List<MasterExRankerWords> words
    {
        get { return this._words; }
    }

    public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
    {
        Sys.assert(null != header, "header is null.");
        Sys.assert(null != data, "data is null.");

        HeaderCSVObj.find(header, data, "id"   , id     => { this._id       = uint.Parse(id);       } );
        HeaderCSVObj.find(header, data, "name" , name   => { this._name     = name;                 } );
        // The CSV column is named "model", while the property is modelDataName.
        HeaderCSVObj.find(header, data, "model", modelName => { this._modelDataName = modelName;   } );
    }
}
