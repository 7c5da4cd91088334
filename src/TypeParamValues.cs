/*
 * Stores an optional value for each pair of keys in a two-level dictionary. Each slot tracks
 * whether it is set, so a stored default(V) differs from having no value. set creates both levels
 * on demand, unset clears the slot but keeps it, and getVal returns default(V) for pairs that are
 * not set.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

public class TypeParamValues<T, P, V>
	where T : struct, IComparable, IFormattable, IConvertible
	where P : struct, IComparable, IFormattable, IConvertible
{
	//===========================================
	//  private.
	//===========================================
	Dictionary<T, Dictionary<P, Val>> _tree = new Dictionary<T, Dictionary<P, Val>>();


	class Val
	{
		V _value = default( V );
		bool _isSet = false;


		public V value
		{
			get
			{
				return _value;
			}
		}


		public bool isSet
		{
			get
			{
				return _isSet;
			}
		}


		public void set( V val )
		{
			_value = val;
			_isSet = true;
		}


		public void clear()
		{
			_value = default( V );
			_isSet = false;
		}
	}


	//===========================================
	// public.
	//===========================================
	public TypeParamValues()
	{
	}


	/// <summary>
	/// With no value given, default(V) is stored and the pair still counts as set.
	/// </summary>
	public void set( T type, P param, V value = default( V ) )
	{
		Val s = null;
		if ( _tree.ContainsKey( type ) )
		{
			Dictionary<P, Val> tb = _tree[ type ];

			if ( tb.ContainsKey( param ) )
			{
				s = tb[ param ];
			}
			else
			{
				s = new Val();
				tb.Add( param, s );
			}
		}
		else
		{
			s = new Val();
			Dictionary<P, Val> tb = new Dictionary<P, Val>();

			tb.Add( param, s );
			_tree.Add( type, tb );

		}

		s.set( value );
	}


	public void unset( T type, P param )
	{
		if ( !isSet( type, param ) ) return;

		// The cleared slot stays in the table, so a later set reuses it.
		_tree[ type ][ param ].clear();
	}


	public bool isSet( T type, P param )
	{
		if ( !_tree.ContainsKey( type ) ) return false;

		Dictionary<P, Val> tb = _tree[ type ];
		if ( !tb.ContainsKey( param ) ) return false;

		Val v = tb[ param ];
		// A slot with no Val counts as unset.
		if ( v == null ) return false;

		return v.isSet;
	}


	public bool isSet( T type, P param, V value )
	{
		// object.Equals makes two nulls match and compares value types by value.
		return ( isSet( type, param ) && object.Equals( getVal( type, param ), value ) );
	}


	public V getVal( T type, P param)
	{
		if ( !isSet( type, param ) ) return default( V );
		return _tree[ type ][ param ].value;
	}


	public void clear()
	{
		// Every slot is cleared before its table is emptied; afterwards every isSet returns false.
		foreach ( Dictionary<P, Val> tbl in _tree.Values )
		{
			foreach ( Val v in tbl.Values )
			{
				v.clear();
			}
			tbl.Clear();
		}
		_tree.Clear();
	}
}
