/*
 * Returns the value of the smallest or largest key, since SortedList keeps Keys ordered by its
 * comparer; both methods assert that the list is not empty.
 */
using System.Collections.Generic;

public static class SortedListExtension {
  public static TValue First<TKey, TValue>( this SortedList<TKey, TValue> instance ) {
    Sys.assert( instance.Count > 0, "List count is zero." );
    TKey key = instance.Keys[ 0 ];
    return instance[ key ];
  }

  public static TValue Last<TKey, TValue>( this SortedList<TKey, TValue> instance ) {
    Sys.assert( instance.Count > 0, "List count is zero." );
    TKey key = instance.Keys[ instance.Count - 1 ];
    return instance[ key ];
  }
}
