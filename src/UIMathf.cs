/*
 * 2D helpers for the z of a cross product, a segment intersection test, and rotation of a vector
 * by degrees.
 */
using UnityEngine;

public static class UIMathf
{
    private const float THRESHOLD = 0.000001f;

    public static float cross( Vector2 v0, Vector2 v1 )
    {
        return v0.x * v1.y - v0.y * v1.x;
    }

    public static bool hitTest( Vector2 pos0, Vector2 vec0, Vector2 pos1, Vector2 vec1, out Vector2 pos )
    {
        pos = Vector3.zero;

        float tmpF = cross( vec0, vec1 );
        // Parallel or zero-length direction vectors return false with pos left at zero.
        if( tmpF == 0 )
        {
            return false;
        }

        Vector2 vec = pos1 - pos0;
        float s = cross( vec, vec1 ) / tmpF;
        float t = cross( vec, vec0 ) / tmpF;

        // s and t are positions along each segment, and both must lie in [0, 1] within THRESHOLD.
        // For example, (0,0)+(2,0) and (1,-1)+(0,2) hit at (1,0).
        if( s + THRESHOLD < 0 || 1 < s - THRESHOLD || t + THRESHOLD < 0 || 1 < t - THRESHOLD )
        {
            return false;
        }

        pos = pos0 + vec0 * s;

        return true;
    }

    public static Vector2 rotate( Vector2 vec, float eulerAngle )
    {
        float tmpF = eulerAngle * Mathf.Deg2Rad;
        float cos = Mathf.Cos( tmpF );
        float sin = Mathf.Sin( tmpF );
        return new Vector2( vec.x * cos - vec.y * sin, vec.x * sin + vec.y * cos );
    }
}
