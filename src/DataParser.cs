/*
 * Reads typed values out of a string-keyed object dictionary, converting each one through
 * Convert.ChangeType into the requested type. The callback overload of parse and parseList act
 * only when the key exists. List values must be a List<object>, and their elements are converted
 * one by one in order.
 */
using System;
using System.Collections.Generic;

public static class DataParser {
	

	/// <summary>
	/// A missing key is reported through Sys.assert before the lookup; a value that cannot become T
	/// makes ChangeType throw.
	/// </summary>
	public static T parse<T>( Dictionary<string, System.Object> data, string key ) {
		Sys.assert( data.ContainsKey( key ), "key not found. " + key );
		return changeType<T>( data[ key ] );
	}
	public static T parse<T>( Dictionary<string, System.Object> data, string key, T defaultVal ) {
		return !data.ContainsKey( key ) ? defaultVal : parse<T>( data, key );
	}


	/// <summary>
	/// Null data or a missing key skips the callback entirely.
	/// </summary>
	public static void parse<T>( this Dictionary<string, System.Object> data, string key, System.Action<T> callback ) {
		if ( data == null ) {
			return;
		}
		System.Object obj = null;
		if ( data.TryGetValue( key, out obj ) ) {
			T val = changeType<T>( obj );
			callback( val );
		}
	}

	public static void parseList<T>( Dictionary<string, System.Object> data, string key,
		System.Action<int> onExists, System.Action<int, T> callback, System.Action<int> onContentNull = null ) {

		parse<List<System.Object>>( data, key,
			( list ) => {

			if ( onExists != null ) {
				onExists( list.Count );
			}

			int index = 0;
			list.ForEach( ( content ) => {
				// A null element goes to onContentNull when one is given; otherwise it is
				// converted like any other element. index advances for every element, so callback
				// indices match list positions.
				if ( content == null && onContentNull != null ) {
					onContentNull( index );
				}
				else {
					T val = changeType<T>( content );
					callback( index, val );
				}
				index++;
			} );
		} );
	}

	public static List<T> parseList<T>( Dictionary<string, System.Object> data, string key ) {
		List<T> l = new List<T>();

		parseList<T>( data, key,
		             null,
		             ( i, c ) => {
			l.Add( c );
		},
        null);

		return l;
	}

	/// <summary>
	/// Returns 0 when val does not parse.
	/// </summary>
	public static uint parseToUint( string key, string val ) {
		uint retVal = 0;
		if ( !uint.TryParse( val, out retVal ) ) {
		}
		return retVal;
	}


	private static T changeType<T>( object obj ) {
		// Convert.ChangeType returns the value unchanged when it already has type T, which is how
		// a stored List<object> passes through.
		return ( T )Convert.ChangeType( obj, typeof( T ) );
	}
}
