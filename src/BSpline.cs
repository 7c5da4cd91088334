/*
 * Evaluates a uniform B-spline over Vector4 control points. setPoints builds a clamped index table
 * that repeats the first and last point, and getPoint scales t in [0,1] onto that table and sums
 * neighbouring points weighted by the subclass kernel. Subclasses supply only the degree
 * (dimension) and the kernel coefficent: BSpline2d gives the quadratic basis and BSpline3d the
 * cubic one. setPoints must run before getPoint, which otherwise returns Vector4.zero.
 */
using UnityEngine;

#region AbstractBSpline Declaration
/// <summary>
/// Abstract B spline.
/// </summary>
public abstract class AbstractBSpline {
	private Vector4[] _points;
	/// <summary>
	/// Maps a shifted sample index to a point index; the padding makes indices before the start
	/// reuse point 0 and indices past the end reuse the last point.
	/// </summary>
	private int[] _knots;
	/// <summary>
	/// dimension + 1, the padding count added at each end of _knots.
	/// </summary>
	private int _range;
	/// <summary>
	/// Half of _range rounded up, which is 2 for both subclasses; getPoint sums 2*_hRange+1
	/// neighbours and offsets its indices into _knots by this much.
	/// </summary>
	private int _hRange;


	// protected

	protected AbstractBSpline() {
		
	}



	/// <summary>
	/// Dimension of this instance.
	/// </summary>
	protected abstract int dimension { get; }

	/// <summary>
	/// Weight of a point at signed distance t from the sample position; it must be zero outside the
	/// basis support, because getPoint sums a fixed window of neighbours.
	/// </summary>
	protected abstract float coefficent( float t );

	public Vector4 getPoint( float t ) {
		if ( this._points == null ) {
			return Vector4.zero;
		}
		int pointCount = this._points.Length;
		if ( pointCount <= 0 ) {
			return Vector4.zero;
		}
		// A single point, or t at or below 0, returns the first point, and t at or above 1 returns
		// the last, so t is effectively clamped to [0,1].
		if ( pointCount == 1 || t <= 0f ) {
			return this._points[ 0 ];
		}
		if ( 1f <= t ) {
			return this._points[ pointCount - 1 ];
		}
		
		Vector4 v = Vector4.zero;
		// Scales t onto positions 0 .. _range + pointCount - 1; for example, quadratic with 3
		// points gives 9 knots and a scale of 9 - 3 - 1 = 5.
		t *= this._knots.Length - this._range - 1;
		
		int center = Mathf.FloorToInt( t );
		int first = center - this._hRange;
		int last = center + this._hRange;
		// With t below 1 the center is at most scale - 1, so every read stays inside _knots.
		// Quadratic trace: t = 0.5 with 3 points becomes 2.5, center 2. The offsets 2.5, 1.5, 0.5,
		// -0.5, -1.5 get weights 0, 0, 0.5, 0.5, 0, and the reads are knots[4] = 1 and knots[5] =
		// 2.
		for ( int i = first; i <= last; i++ ) {
			float weight = this.coefficent( t - i );
			v += this._points[ this._knots[ i + this._hRange ] ] * weight;
		}
		return v;
	}

	public void setPoints( params Vector4[] controlPoints ) {
		// The array is stored by reference, so later writes to the caller's array change the
		// curve; empty input leaves -1 in the tail padding, but getPoint returns zero before
		// reading it.
		this._points = controlPoints;
		int pointCount = controlPoints.Length;
		this._range = this.dimension + 1;
		// One entry per point plus _range padding on each side; 3 points with dimension 2 give 9
		// entries: 0,0,0,0,1,2,2,2,2.
		int knotCount = this._range * 2 + pointCount;
		this._knots = new int[ knotCount ];
		int knotIndex = 0;
		while ( knotIndex < this._range ) {
			this._knots[ knotIndex ] = 0;
			knotIndex++;
		}
		int pointIndex = 0;
		while ( knotIndex < this._range + pointCount ) {
			this._knots[ knotIndex ] = pointIndex;
			knotIndex++;
			pointIndex++;
		}
		pointIndex--;
		while ( knotIndex < knotCount ) {
			this._knots[ knotIndex ] = pointIndex;
			knotIndex++;
		}
		this._hRange = Mathf.CeilToInt( ( float )this._range * 0.5f );
	}


}
#endregion

#region BSpline2d Declaration

/// <summary>
/// B spline2d.
/// </summary>
public class BSpline2d : AbstractBSpline {
	public BSpline2d() {
	
	}


	#region overriden from AbstractBSpline

	protected override int dimension {
		get { return 2; }
	}

	/// <summary>
	/// Quadratic basis: 0.75 - t^2 inside 0.5, then 0.5*(1.5 - t)^2 up to 1.5, and zero beyond; the
	/// weights at offsets -1, 0, 1 are 0.125, 0.75, 0.125, which sum to 1.
	/// </summary>
	protected override float coefficent( float t ) {
		if ( t < 0f ) {
			t = -t;
		}
		float result;
		if ( t < 0.5f ) {
			result = -t * t + 0.75f;
		}
		else if ( t < 1.5f ) {
			result = 0.5f * t * t - 1.5f * t + 1.125f;
		}
		else {
			result = 0f;
		}

		return result;
	}
	#endregion

}
#endregion

#region BSpline3d Declaration

/// <summary>
/// B spline3d.
/// </summary>
public class BSpline3d : AbstractBSpline {
	public BSpline3d() {
	
	}

	#region overriden from AbstractBSpline

	protected override int dimension {
		get { return 3; }
	}

	/// <summary>
	/// Cubic basis: 2/3 - t^2 + t^3/2 inside 1, then (2 - t)^3/6 up to 2, and zero beyond; the
	/// weights at offsets -1, 0, 1 are about 1/6, 2/3, 1/6.
	/// </summary>
	protected override float coefficent( float t ) {
		if ( t < 0f ) {
			t = -t;
		}
		float result;
		if ( t < 1f ) {
			float num = t * t;
			result = 0.5f * t * num - num + 0.666666f;
		}
		else if ( t < 2f ) {
			float num = t * t;
			result = -0.16666f * t * num + num - 2f * t + 1.33333f;
		}
		else {
			result = 0f;
		}

		return result;
	}
	#endregion

}
#endregion
