/*
 * Splits a help item's content cell into an ordered list of typed pieces: text outside
 * angle-bracket tags becomes LABEL items, a piece containing "image:" becomes an IMAGE item, and
 * one containing "separator" becomes an empty SEPARATOR item.
 */
using System.Collections.Generic;

public class MasterHelpItem : AbstractData, IMasterData {
    // タグ
    public const char IMAGE_TAG_SEPARATOR = ' ';
    public const string IMAGE_TAG_WIDTH = "width=";
    public const string IMAGE_TAG_HEIGHT = "height=";
    // セパレータ
    static readonly string[] SEPARATORS = new string[] { "\n<", ">\n", "<", ">" };
    public enum TYPE {
        LABEL,
        IMAGE,
        SEPARATOR
    }
    public class Item {
        TYPE _type = TYPE.LABEL;
        string _content = string.Empty;
        public Item(TYPE type, string content)
        {
            _type = type;
            _content = content;
        }
        public TYPE type {
            get { return this._type; }
        }
        public string content {
            get { return this._content; }
        }
    }

    uint _id = 0;
    string _title = string.Empty;
    /// <summary>
    /// Items are only appended, so calling deserializeMaster twice on one object lists the content
    /// twice.
    /// </summary>
    List<Item> _contents = new List<Item>();

    public uint id {
        get { return this._id; }
    }
    public string title {
        get { return _title; }
    }
    public List<Item> contents {
        get { return _contents; }
    }

    public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
    {
        Sys.assert(null != header, "header is null.");
        Sys.assert(null != data, "data is null.");

        HeaderCSVObj.find(header, data, "itemId", id => { this._id = uint.Parse(id); });
        HeaderCSVObj.find(header, data, "title", title => { this._title = title; });
        var content = string.Empty;
        HeaderCSVObj.find(header, data, "content", c => { content = c; });
        var strList = content.Split(SEPARATORS, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (var str in strList)
        {
            // Matching is by substring, so any piece containing "image:" or "separator" is treated
            // as a tag, and the image check wins when both appear.
            if (str.Contains("image:"))
            {
                // Every "image:" is removed, so "<image:icon width=32>" stores "icon width=32",
                // whose space-separated form matches the tag constants above.
                _contents.Add(new Item(TYPE.IMAGE, str.Replace("image:", string.Empty)));
            }
            else if (str.Contains("separator"))
            {
                _contents.Add(new Item(TYPE.SEPARATOR, string.Empty));
            }
            else
            {
                _contents.Add(new Item(TYPE.LABEL, str));
            }
        }
    }
}
