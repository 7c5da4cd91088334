/*
 * Wraps integers and floats into a range, and rolls a percent chance.
 */
using UnityEngine;

public static class MathExtension {
  /// <summary>
  /// Needs max greater than min; with min 0 and max 10, the value 11 becomes 0 and -1 becomes 10.
  /// </summary>
  public static int wrap( int value, int min, int max ) {
    if ( value > max ) {
      return( ( value - max - 1 ) % (max - min) ) + min;
    } else if ( value < min ) {
      return max - ( ( min - value - 1 ) % ( max - min ) );
    }
    return value;
  }

  public static float wrap( float value, float min, float max ) {
    if ( value > max ) {
      var diff = max - min;
      do {
        value -= diff;
      } while ( value > max );

      return value;
    } else if ( value < min ) {
      var diff = max - min;
      do {
        value += diff;
      } while ( value < min );

      return value;
    }
    return value;
  }

  /// <summary>
  /// Range(1, 101) yields 1 to 100, so rate 30 succeeds for 30 of the 100 values, 0 never succeeds
  /// and 100 or more always does.
  /// </summary>
  public static bool simulateProbability( uint rate ) {
    uint rand = (uint)( Random.Range( 1, 100 + 1 ) );

    return rate >= rand;
  }
}
