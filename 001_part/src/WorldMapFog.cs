using System;
using UnityEngine;

/// <summary>
/// Fog image placed with the position, Z rotation and scale from its master data, and a size that
/// covers the rotated image.
/// </summary>
public class WorldMapFog : AbstractWorldMapElement
{
    private MasterWorldMapFog _fog;
    private Vector2 _size = Vector2.zero;

    public override float width { get { return _size.x; } }
    public override float height { get { return _size.y; } }

    // 画像ファイル名取得.
    protected override string imageName
    {
        get
        {
            return PathDef.getPath(PathDef.TYPE.WORLD_MAP) + "Fog/" + _fog.image;
        }
    }

    public void init(MasterWorldMapFog fog, System.Action onEnd=null)
    {
        init();
        // _fog must be set before load, because imageName reads _fog.image.
        _fog = fog;
        load(onEnd);

        var scale = fog.scale;
        transform.localPosition = fog.pos;
        transform.SetEulerAnglesZ(fog.rot);
        transform.localScale = scale;
        // Scaled size is rotated by the Z angle actually applied to the transform, which gives the
        // extent used by width and height.
        _size = UIMathf.rotate(new Vector2(base.width * scale.x, base.height * scale.y), transform.localRotation.eulerAngles.z);
        // Rotation can make components negative, for example at 180 degrees, so absolute values
        // keep width and height non-negative.
        _size.x = Mathf.Abs(_size.x);
        _size.y = Mathf.Abs(_size.y);
    }
}
