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
        // The bounding box of the scaled size rotated by the Z angle actually applied to the transform
        // gives the extent used by width and height.
        float rad = transform.localRotation.eulerAngles.z * Mathf.Deg2Rad;
        float w = Mathf.Abs(base.width * scale.x), h = Mathf.Abs(base.height * scale.y);
        float c = Mathf.Abs(Mathf.Cos(rad)), s = Mathf.Abs(Mathf.Sin(rad));
        _size = new Vector2(w * c + h * s, w * s + h * c);
    }
}
