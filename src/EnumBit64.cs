/*
 * Keeps a set of enum values as one 64-bit mask, one bit per value. Each constructor first builds
 * a lookup from every enum value to its bit, and up, drop and the isUp checks then either go
 * through that lookup or combine raw masks.
 */
using System.Collections.Generic;
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Collections;

public class EnumBit64<T>
	where T : struct, IComparable, IFormattable, IConvertible
{
	//===========================
	// private.
	//===========================
	ulong _bits = 0;
	/// <summary>
	/// Maps each enum value's hash code to its single-bit mask; checkEnum fills it once, per
	/// instance.
	/// </summary>
	Hashtable _hashEnum = new Hashtable();


	//===========================
	// public.
	//===========================
	public EnumBit64()
	{
		checkEnum();
	}


	public EnumBit64( params T[] enums )
	{
		checkEnum();

		foreach ( T e in enums )
		{
			up( e );
		}

	}


	public EnumBit64( ulong bits )
	{
		checkEnum();
		// The mask is kept as given, so bits with no matching enum value stay set and are seen by
		// the mask checks, but toArray never returns them.
		_bits = bits;
	}


	public ulong bits
	{
		get
		{
			return _bits;
		}
	}


	public void up( T bit )
	{
		_bits |= toBit( bit );
	}


	public void up( EnumBit64<T> bits )
	{
		_bits |= bits.bits;
	}
	

	public void drop( T bit )
	{
		_bits &= ~toBit( bit );
	}


	public void drop( EnumBit64<T> bits )
	{
		_bits &= ~bits.bits;
	}


	public bool isUp( T bit )
	{
		return ( ( _bits & toBit( bit ) ) != 0 );
	}


	public bool isUp( EnumBit64<T> bit )
	{
		// True only when every bit of the argument is set; an argument with no bits gives true.
		return ( ( _bits & bit._bits ) == bit._bits );
	}


	public bool isUpAnyBit( EnumBit64<T> bits )
	{
		return ( ( _bits & bits._bits ) != 0 );
	}


	public bool isUpAnyBit()
	{
		return _bits != 0;
	}


	public void clear()
	{
		_bits = 0;
	}


	public T[] toArray()
	{
		
		List<T> flgs = new List<T>();
		Array values = Enum.GetValues( typeof( T ) );

		// Flags come back in the order Enum.GetValues lists them.
		foreach ( T e in values )
		{
			if ( isUp( e ) ) flgs.Add( e );
		}
		return flgs.ToArray();
	}


	//===========================
	// private.
	//===========================	
	private ulong toBit( T e )
	{
		return ( ulong )_hashEnum[ e.GetHashCode() ];
	}


	private void checkEnum()
	{
		Type t = typeof( T );
		Sys.assert( t.IsEnum, "T is not Enum." );
		Array values = Enum.GetValues( t );

		ulong bits = 0;
		foreach ( T e in values )
		{
			// The value's integer becomes the shift count, so a value of 3 gives 1 << 3 = 8.
			int oi = ( int )Enum.Parse( typeof( T ), e.ToString() );
			ulong bit = ( ulong )1 << oi;
			_hashEnum.Add( e.GetHashCode(), bit );

			// Fails when two enum values map to the same bit.
			Sys.assert( ( bits & bit ) != bit, "Enum bit is overlap." );

			bits |= bit;
		}
	}
}
