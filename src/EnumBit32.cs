/*
 * Stores a set of values of enum T as one 32-bit mask, where each value maps to bit 1 << its
 * numeric value. Every constructor runs checkEnum first. checkEnum fills _hashEnum with that
 * mapping and asserts that T is an enum and that no two values share a bit. up, drop and the
 * queries then look bits up in that table.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class EnumBit32<T> where T : struct, IComparable, IFormattable, IConvertible {
	/// <summary>
	/// Raw mask; for example, values 0 and 2 set give 0b101 = 5.
	/// </summary>
	private uint _bits = 0;
	private Hashtable _hashEnum = new Hashtable();

	public EnumBit32() {
		this.checkEnum();
	}
	public EnumBit32( params T[] enums ) {
		this.checkEnum();
		foreach ( T bit in enums ) {			
			this.up( bit );
		}
	}
	/// <summary>
	/// The mask is taken as is, so bits with no matching enum value are kept and count for
	/// isUpAnyBit.
	/// </summary>
	public EnumBit32( uint bits ) {
		this.checkEnum();
		this._bits = bits;
	}


	public uint bits {
		get { return this._bits; }
	}


	public void up( T bit ) {
		this._bits |= this.toBit( bit );
	}
	public void up( EnumBit32<T> bits ) {
		this._bits |= bits.bits;
	}
	public void drop( T bit ) {
		this._bits &= ~( this.toBit( bit ) );
	}
	public void drop( EnumBit32<T> bits ) {
		this._bits &= ~bits.bits;
	}
	public bool isUp( T bit ) {
		return ( this._bits & this.toBit( bit ) ) != 0;
	}
	/// <summary>
	/// True only if every bit of the argument is set, so an empty argument always counts as
	/// contained.
	/// </summary>
	public bool isUp( EnumBit32<T> bit ) {
		return ( this._bits & bit._bits ) == bit._bits;
	}
	public bool isUpAnyBit( EnumBit32<T> bits ) {
		return ( this._bits & bits._bits ) != 0;
	}
	public bool isUpAnyBit() {
		return this._bits != 0;
	}
	public void clear() {
		this._bits = 0;
	}

	public T[] toArray() {
		List<T> bits = new List<T>();
		Array arr = Enum.GetValues(typeof(T));
		// Values come out in Enum.GetValues order.
		foreach ( T bit in arr ) {
			if ( this.isUp( bit ) ) {
				bits.Add( bit );
			}
		}
		return bits.ToArray();
	}

	private uint toBit( T e ) {
		// A value not defined in T has no entry, and unboxing the missing entry throws.
		return ( uint )this._hashEnum[ e.GetHashCode() ];
	}

	private void checkEnum() {
		Type type = typeof( T );
		Sys.assert( type.IsEnum, "T is not Enum." );

		Array arr = Enum.GetValues( type );

		uint sumBit = 0;
		foreach ( T bit in arr ) {
			// The numeric value is used as the shift amount; a uint shift uses only the low 5
			// bits, so value 32 maps back to bit 0.
			int shift =  ( int )Enum.Parse( typeof( T ), bit.ToString() );
			uint bitVal = ( 1u << shift );
			this._hashEnum.Add( bit.GetHashCode(), bitVal );
			// An overlap occurs when two constants share a numeric value.
			Sys.assert( ( sumBit & bitVal ) != bitVal, "Enum bit is overlap." );
			sumBit |= bitVal;
		}
	}
}
