/*
 * Picks the nearest or farthest of the given points, and estimates the center of a point set by
 * comparing squared distances.
 */
using UnityEngine;

public static class VectorExtension {
  /// <summary>
  /// The strict comparison keeps the first of several equally near points; with no points,
  /// Vector3.zero is returned.
  /// </summary>
  public static Vector3 Near( this Vector3 instance, params Vector3[] vecs ) {
    float maxRange = float.MaxValue;
    Vector3 result = Vector3.zero;
    foreach( var vec in vecs ) {
      var range = ( instance - vec ).sqrMagnitude;
      if ( range < maxRange ) {
        maxRange = range;
        result = vec;
      }
    }

    return result;
  }

  public static Vector3 Far( this Vector3 instance, params Vector3[] vecs ) {
    // Because the search starts at zero, a point equal to instance is never chosen, and
    // Vector3.zero is returned when no point lies farther away.
    float maxRange = 0;
    Vector3 result = Vector3.zero;
    foreach( var vec in vecs ) {
      var range = ( instance - vec ).sqrMagnitude;
      if ( range > maxRange ) {
        maxRange = range;
        result = vec;
      }
    }

    return result;
  }

  public static Vector3 Center( this Vector3[] vecs ) {
    Sys.assert( vecs != null, "vecs is null." );
    
    int length = vecs.Length;
    Sys.assert( length > 0, "vecs count is zero." );
    if( length == 1 )
      return vecs[ 0 ];

    // Two or three points give their plain average.
    if( length < 4 ) {
      Vector3 a = Vector3.zero;
      foreach( var vec in vecs )
        a += vec;

      return ( a / length );
    } else {
      float maxC = -1;
      int p, q;
      p = q = -1;
      {
        float maxAB = -1;
        int p2, q2;
        {
          p2 = q2 = -1;
          // The upper triangle of a length-by-length table caches the squared distance of each
          // pair at i * length + j for the second pass.
          float[] array_1 = new float[ length * length ];

          for ( int i = 0; i < length - 1; ++i ) {
            for ( int j = i + 1; j < length; ++j ) {
              Vector3 temp_0 = vecs[ i ];
              Vector3 temp_1 = vecs[ j ];

              var tempA = ( temp_0 - temp_1 ).sqrMagnitude;
              if ( tempA > maxAB ) {
                maxAB = tempA;
                p = i;
                p2 = j;
              }

              array_1[ i * length + j ] = tempA;
            }
          }

          maxAB = -1;
          q = p;
          q2 = p2;
          {
            // Finds the farthest pair that uses neither point of the first pair; with exactly four
            // points this is the other two, and the result averages all four.
            for ( int i = 0; i < length - 1; ++i ) {
              for ( int j = i + 1; j < length; ++j ) {
                if ( i == p || i == p2 || j == p2 || j == p )
                  continue;

                float tempC = array_1[ i * length + j ];
                if ( tempC > maxC ) {
                  maxC = tempC;
                  q = i;
                  q2 = j;
                }
              }
            }
          }
          {
            return ( ( vecs[ p ] + vecs[ p2 ] + vecs[ q ] + vecs[ q2 ] ) * 0.25f );
          }
        }
      }
    }
  }
}
