/*
 * Converts between snake and camel case, changes the case of the first letter, and encodes UTF-8
 * into fixed-size bytes; null or empty input comes back unchanged, or as an empty array from
 * ToBytes.
 */
using System;
using System.Text;

public static class StringExtension {
  public static string ToTitleCase( this string instance ) {
    // 参照が無い場合は処理しない
    if ( string.IsNullOrEmpty( instance ) )
      return instance;

    return char.ToUpperInvariant( instance[ 0 ] ) + instance.Substring( 1 );
  }

  public static string ToUnTitleCase( this string instance ) {
    // 参照が無い場合は処理しない
    if ( string.IsNullOrEmpty( instance ) )
      return instance;

    return char.ToLowerInvariant( instance[ 0 ] ) + instance.Substring( 1 );
  }

  public static string ToCamelCase( this string instance, bool upper = true ) {
    // 参照が無い場合は処理しない
    if ( string.IsNullOrEmpty( instance ) )
      return instance;

    // Empty pieces are dropped, so "foo__bar" gives "FooBar", or "fooBar" when upper is false;
    // letters after the first of each piece keep their case.
    var cCodeList = instance.Split( new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries );

    if( !upper )
      cCodeList[ 0 ] = cCodeList[ 0 ].ToUnTitleCase();

    int firstIndex = upper ? 0 : 1;

    for ( int i = firstIndex ; i < cCodeList.Length; i++ )
      cCodeList[ i ] = cCodeList[ i ].ToTitleCase();

    var cCode = string.Empty;

    foreach ( var code in cCodeList )
      cCode += code;

    return cCode;
  }

  public static string ToSnakeCase( this string instance ) {
    // 参照が無い場合は処理しない
    if ( string.IsNullOrEmpty( instance ) )
      return instance;
   
    var c_code = string.Empty;

    for (int i = 0; i < instance.Length; i++) {
      var code = instance[ i ];
      // Every uppercase letter becomes an underscore plus its lowercase form, so "fooBar" gives
      // "foo_bar" and "Foo" gives "_foo".
      if ( char.IsUpper( code ) )
        c_code += "_" + char.ToLowerInvariant( code );
      else
        c_code += code;
    }

    return c_code;
  }

  public static byte[] ToBytes( this string instance, int byteSize ) {
    if ( string.IsNullOrEmpty( instance ) || byteSize <= 0 )
      return ( new byte[ 0 ] );

    // Pads with zeros or cuts to byteSize bytes: "abc" with size 5 gives three bytes and then two
    // zeros; the cut counts bytes, so it can split a multi-byte character.
    var result = new byte[ byteSize ];
    var bytes = Encoding.UTF8.GetBytes( instance );
    var length = bytes.Length;

    for( int i = 0; i < result.Length; i++ ) {
      if ( i < length )
        result[ i ] = bytes[ i ];
      else
        result[ i ] = 0;
    }

    return result;
  }
}
