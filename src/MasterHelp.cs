/*
 * Holds one help entry: id and name are parsed from a master CSV row, and its MasterHelpItem list
 * is the one given to the constructor.
 */
using System.Collections.Generic;

public class MasterHelp : AbstractData, IMasterData {
    uint _id = 0;
    string _name = string.Empty;
    List<MasterHelpItem> _items = null;

    public MasterHelp(List<MasterHelpItem> items)
    {
        _items = items;
    }

    public uint id {
        get { return _id; }
    }
    public string name {
        get { return this._name; }
    }
    public List<MasterHelpItem> items
    {
        get { return this._items; }
    }

    public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
    {
        Sys.assert(null != header, "header is null.");
        Sys.assert(null != data, "data is null.");

        // uint.Parse throws on text that is not a whole number of 0 or more.
        HeaderCSVObj.find(header, data, "id"   , id     => { this._id       = uint.Parse(id);       } );
        HeaderCSVObj.find(header, data, "name" , name   => { this._name     = name;                 } );
    }
}
