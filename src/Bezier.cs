/*
 * Evaluates a cubic Bezier curve on Vector4 points. setPoints turns the four control points into
 * polynomial coefficients once, so getPoint is a single cubic a*t^3 + b*t^2 + c*t + d.
 */
using UnityEngine;


/// <summary>
/// Bezier.
/// </summary>
public class Bezier {
	
    private Vector4 _a = Vector4.zero;
    private Vector4 _b = Vector4.zero;
    private Vector4 _c = Vector4.zero;
    private Vector4 _d = Vector4.zero;

    public Bezier() {
        
    }

    public Bezier( Vector4 v1, Vector4 v2, Vector4 v3, Vector4 v4 ) {
        this.setPoints( v1, v2, v3, v4 );

    }


    public Vector4 getPoint( float t ) {
        float t2 = t * t;
        float t3 = t2 * t;

        // t is not clamped: 0 gives v1, 1 gives v4, and values outside extrapolate.
        return this._a * t3 + this._b * t2 + this._c * t + this._d;
    }

    public void setPoints( Vector4 v1, Vector4 v2, Vector4 v3, Vector4 v4 ) {
        this._d = v1;
        this._c = 3f * ( v2 - this._d );
        this._b = 3f * ( v3 - v2 ) - this._c;
        this._a = v4 - this._b - this._c - this._d;
    }
    
}
