/*
 * Adds random picks, shuffling, grouping, and enumeration of combinations and orderings to
 * List<T>. The Enumerate methods hand each result to a callback through private recursive helpers.
 * A callback that returns true sets a shared ref flag, and that flag makes every level of the
 * recursion return at once. The Get methods collect every result by passing a callback that always
 * returns false. The full-combination methods feed each combination into the ordering enumeration.
 */
using System;
using System.Collections.Generic;

public static class ListExtension {
  public static T First<T>( this List<T> instance ) {
    Sys.assert( instance.Count > 0, "List count is zero." );
    return instance[ 0 ];
  }

  public static T Last<T>( this List<T> instance ) {
    Sys.assert( instance.Count > 0, "List count is zero." );
    return instance[ instance.Count - 1 ];
  }

  /// <summary>
  /// Fisher–Yates shuffle: Range(int,int) excludes its upper bound, so j lies in 0..c-1 and
  /// position c-1 may keep its element; lists of zero or one element are left unchanged.
  /// </summary>
  public static void Shuffle<T>( this List<T> instance ) {
    int count = instance.Count;

    for ( int c = count; c > 1; c-- ) {
      int j = UnityEngine.Random.Range( 0, c );
      T tmp = instance[ c - 1 ];
      instance[ c - 1 ] = instance[ j ];
      instance[ j ] = tmp;
    }
  }

  public static T Rand<T>( this List<T> instance ) {
    int length = instance.Count;
    Sys.assert( length > 0, "List count is zero." );
    return instance[ UnityEngine.Random.Range( 0, length ) ];
  }

  public static void AddRange<T>( this List<T> instance, T[] array ) {
    if ( array == null )
      return;

    foreach ( T t in array )
      instance.Add( t );
  }

  /// <summary>
  /// Groups consecutive elements into lists of rest items each, so [a,b,c,d] with rest 2 gives
  /// [[a,b],[c,d]].
  /// </summary>
  public static List<List<T>> Split<T>( this List<T> instance, uint rest ) {
    List<List<T>> listList = new List<List<T>>();
    int count = 0;
    List<T> list = new List<T>();

    foreach ( T t in instance ) {
      list.Add( t );
      ++count;

      if ( count < rest )
        continue;

      listList.Add( list );
      count = 0;
      list = new List<T>();
    }

    return listList;
  }

  /// <summary>
  /// Listのコンビネーションを教えてくれる => Split関数は重複のないコンビネーションだが、こちらは重複ありのコンビネーション
  /// </summary>
  public static List<List<T>> GetCombinationPattern<T>( this List<T> instance, uint rest ) {
    var result = new List<List<T>>();

    instance.EnumerateCombinationPattern( rest: rest, callback: ( pattern ) => { result.Add( pattern ); return false; } );

    return result;
  }

  public static void EnumerateCombinationPattern<T>( this List<T> instance, uint rest, Func<List<T>, bool> callback ) {
    var endFlg = false;
    instance.EnumerateCombinationPattern( pattern: new List<T>(), startIndex: 0, rest: rest, callback: callback, endFlg: ref endFlg );
  }

  /// <summary>
  /// Listの重複ありのコンビネーションの全並び順を教えてくれる = GetCombinationPatternのフルバージョン
  /// </summary>
  public static List<List<T>> GetFullCombinationPattern<T>( this List<T> instance, uint rest ) {
    var result = new List<List<T>>();
    var patterns = instance.GetCombinationPattern( rest: rest );
    
    foreach( var pattern in patterns ) {
      result.AddRange( pattern.GetAllSortPattern<T>() );
    }

    return result;
  }

  /// <summary>
  /// An inner callback returning true sets the local flag, and returning true from the outer
  /// callback then stops the combination enumeration too.
  /// </summary>
  public static void EnumerateFullCombinationPattern<T>( this List<T> instance, uint rest, Func<List<T>, bool> callback ) {
    instance.EnumerateCombinationPattern(
      rest: rest,
      callback: ( pattern ) => {
        var endFlg = false;
        pattern.EnumerateSortPattern<T>( pattern: new List<T>(),
          callback: callback,
          endFlg: ref endFlg );

        if ( endFlg )
          return true;

        return false;
      } );
  }
  
  /// <summary>
  /// Listの要素を指定して順番を変えた全パターンを返す = FullCombinationPatternのパターンが被らないバージョン
  /// </summary>
  public static List<List<T>> GetAllSortPattern<T>( this List<T> instance ) {
    var result = new List<List<T>>();

    instance.EnumerateSortPattern( ( pattern ) => { result.Add( pattern ); return false; } );

    return result;
  }
  
  public static void EnumerateSortPattern<T>( this List<T> instance, Func<List<T>, bool> callback ) {
    var endFlg = false;
    instance.EnumerateSortPattern<T>( pattern: new List<T>(), callback: callback,  endFlg: ref endFlg );
  }

  /// <summary>
  /// rest counts the picks still to make; when it reaches zero, the pattern built so far goes to
  /// the callback.
  /// </summary>
  private static void EnumerateCombinationPattern<T>( this List<T> instance, List<T> pattern, int startIndex, uint rest, Func<List<T>, bool> callback, ref bool endFlg ) {
    if ( rest <= 0 ) {
      if( callback == null )
        return;

      endFlg = callback.Invoke( pattern );

      return;
    }

    var newPattern = new List<T>();
    rest--;
    // Bounds p so that enough later elements remain for the remaining picks: with 4 elements and
    // rest 2, the first level tries indices 0 to 2 and the next continues from p + 1, giving ab,
    // ac, ad, bc, bd, cd.
    int loop = instance.Count - (int)rest;

    for ( int p = startIndex; p < loop; p++ ) {
      newPattern.AddRange( pattern );
      newPattern.Add( instance[ p ] );

      instance.EnumerateCombinationPattern( pattern: newPattern, startIndex: p + 1, rest: rest, callback: callback,  endFlg: ref endFlg ) ;

      if ( endFlg )
        return;

      // A fresh list for each index keeps every pattern given to the callback separate, since the
      // collectors store them.
      newPattern = new List<T>();
    }
  }
  
  /// <summary>
  /// Takes each remaining element in turn as the next one and recurses on a copy without it, so n
  /// elements give n! orders; equal elements repeat orders, so [x, x] yields two.
  /// </summary>
  private static void EnumerateSortPattern<T>( this List<T> instance, List<T> pattern, Func<List<T>, bool> callback, ref bool endFlg ) {
    if ( instance.Count <= 0 ) {
      if ( callback == null )
        return;

      endFlg = callback.Invoke( pattern );

      return;
    }

    for ( int i = 0; i < instance.Count; i++ ) {
      var restInstance = new List<T>( instance );
      var tempResult = new List<T>( pattern );

      tempResult.Add( instance[ i ] );
      restInstance.RemoveAt( i );

      restInstance.EnumerateSortPattern<T>( pattern: tempResult, callback: callback, endFlg: ref endFlg );

      if ( endFlg )
        return;
    }
  }
}
