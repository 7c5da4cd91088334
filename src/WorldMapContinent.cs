/// <summary>
/// Shows one world map continent: init resets the element, stores the record the image path reads
/// from, loads the image, then moves it to the record's position.
/// </summary>
public class WorldMapContinent : AbstractWorldMapElement
{
    private MasterWorldMapContinent _continent;

    // 画像ファイル名取得.
    protected override string imageName
    {
        get
        {
            return PathDef.getPath(PathDef.TYPE.WORLD_MAP) + "Map/" + _continent.image;
        }
    }

    public void init(MasterWorldMapContinent continent, System.Action onEnd=null)
    {
        init();
        _continent = continent;
        load(onEnd);
        transform.localPosition = continent.pos;
    }
}
