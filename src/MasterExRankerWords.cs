/// <summary>
/// Reads one ranker word entry from a master CSV row (word text, motion, voice and a numeric
/// imagePattern) and exposes it through read-only getters.
/// </summary>
public class MasterExRankerWords : AbstractData, IMasterData
{
    uint _imagePattern = 0;
    string _word = string.Empty;
    string _motion = string.Empty;
    string _voice = string.Empty;

    public MasterExRankerWords()
    {
    }

    public string word {
        get { return this._word; }
    }
    public string motion {
        get { return this._motion; }
    }
    public uint imagePattern
    {
        get { return this._imagePattern; }
    }
    public string voice
    {
        get { return this._voice; }
    }

    public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
    {
        Sys.assert(null != header, "header is null.");
        Sys.assert(null != data, "data is null.");

        HeaderCSVObj.find(header, data, "word", v => { this._word = v; });
        HeaderCSVObj.find(header, data, "motion", v => { this._motion = v; });
        // uint.Parse throws on an empty cell or a value such as "-1", so every row that reaches
        // this lambda needs a whole number of 0 or more here.
        HeaderCSVObj.find(header, data, "imagePattern", v => { this._imagePattern = uint.Parse(v); });
        HeaderCSVObj.find(header, data, "voice", v => { this._voice = v; });
    }
}
