/*
 * Mutable values for CommonDialogLoadingSmall. The caller updates them and the dialog reads them
 * each frame.
 */
using UnityEngine;

public class CommonDialogLoadingSmallParam : AbstractDialogParam
{
    private uint _cur;

    private uint _max;

    private float _progress;

    public uint cur
    {
        get
        {
            return _cur;
        }
        set
        {
            _cur = value;
        }
    }

    public uint max
    {
        get
        {
            return _max;
        }
        set
        {
            _max = value;
        }
    }

    public float progress
    {
        get
        {
            // Only the read is clamped; the raw value is stored. Setting 1.3 reads back as 1, and
            // setting -0.2 reads back as 0.
            return Mathf.Clamp01(_progress);
        }
        set
        {
            _progress = value;
        }
    }
}
