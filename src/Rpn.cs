/*
 * Evaluates integer reverse Polish expressions. set splits the formula into tokens, and calc walks
 * them with a stack: numbers are pushed, and an operator pops its argCount values and pushes its
 * result. Rpn registers + - * / %, RpnMath adds abs, max, min, pow and sqrt, and addOperator lets
 * callers add or replace symbols.
 */
using System.Collections.Generic;
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Collections;


public class Rpn
{
	public Rpn()
	{
		addOperator( "+", new Add() );
		addOperator( "-", new Sub() );
		addOperator( "*", new Mul() );
		addOperator( "/", new Div() );
		addOperator( "%", new Mod() );
	}


	//--------------------------------
	// public.
	//--------------------------------
	public abstract class AbstractOperator
	{
		public abstract int argCount
		{
			get;
		}


		public abstract int calc( int[] args );
	}


	/// <summary>
	/// Subclasses can override this to split on another string; empty pieces are dropped, so
	/// repeated separators are harmless.
	/// </summary>
	protected virtual string separator {
		get { return " "; }
	}


	public void set( string formula )
	{
		_formula = formula.Split( new string[] { separator }, System.StringSplitOptions.RemoveEmptyEntries );
	}


	public void addOperator( string symbol, AbstractOperator o )
	{
		// A symbol already registered is replaced, so a subclass can redefine "+".
		if ( _operators.ContainsKey( symbol ) )
		{
			_operators[ symbol ] = o;
		}
		else
		{
			_operators.Add( symbol, o );
		}
	}


	public int calc()
	{
		if ( _formula == null )
		{
			// Before set is called, calc returns 0 instead of throwing.
			return 0;
		}

		_stack.Clear();
		foreach ( string e in _formula )
		{
			// opperator?
			if ( _operators.ContainsKey( e ) )
			{
				AbstractOperator o = _operators[ e ] as AbstractOperator;
				int argCnt = o.argCount;

				if ( _stack.Count >= argCnt )
				{
					int[] args = new int[ argCnt ];
					// Popping fills the array from the end so args keep formula order: "7 2 -"
					// gives args {7, 2} and 7 - 2 = 5.
					for ( int i = argCnt - 1; i >= 0; --i )
					{
						args[ i ] = _stack.Pop();
					}
					int r = o.calc( args );
					_stack.Push( r );
				}
				else
				{
					throw new System.Exception( "not enough elements. operator : " + o + " stack count : " + _stack.Count );
				}
			}
			// numeric value.
			else
			{
				int v;
				if ( int.TryParse( e, out v ) )
				{
					_stack.Push( v );
				}
				else
				{
					throw new System.Exception( "numeric parse failed. element : " + e );
				}
			}
		}

		// Exactly one value must remain; "1 2" leaves two and an empty formula leaves none, so
		// both throw.
		if ( _stack.Count != 1 )
		{
			throw new System.Exception( "rpn calc failed." );
		}

		return _stack.Pop();
	}

	protected class Add : AbstractOperator
	{
		public override int argCount
		{
			get { return 2; }
		}

		public override int calc( int[] args )
		{
			return args[ 0 ] + args[ 1 ];
		}
	}


	protected class Sub : AbstractOperator
	{
		public override int argCount
		{
			get { return 2; }
		}

		public override int calc( int[] args )
		{
			return args[ 0 ] - args[ 1 ];
		}
	}


	protected class Mul : AbstractOperator
	{
		public override int argCount
		{
			get { return 2; }
		}

		public override int calc( int[] args )
		{
			return args[ 0 ] * args[ 1 ];
		}
	}


	protected class Div : AbstractOperator
	{
		public override int argCount
		{
			get { return 2; }
		}

		public override int calc( int[] args )
		{
			// Integer division truncates toward zero, and a zero divisor throws
			// DivideByZeroException.
			return args[ 0 ] / args[ 1 ];
		}
	}


	protected class Mod : AbstractOperator
	{
		public override int argCount
		{
			get { return 2; }
		}

		public override int calc( int[] args )
		{
			return args[ 0 ] % args[ 1 ];
		}
	}


	string[] _formula = null;
	Stack<int> _stack = new Stack<int>();
	/// <summary>
	/// Maps each symbol string to its AbstractOperator.
	/// </summary>
	Hashtable _operators = new Hashtable();


}


public class RpnMath : Rpn
{
	public RpnMath()
	{
		addOperator( "abs", new Abs() );
		addOperator( "max", new Max() );
		addOperator( "min", new Min() );
		addOperator( "pow", new Pow() );
		addOperator( "sqrt", new Sqrt() );
	}


	protected class Abs : AbstractOperator
	{
		public override int argCount
		{
			get { return 1; }
		}

		public override int calc( int[] args )
		{
			return Math.Abs( args[ 0 ] );
		}
	}


	protected class Max : AbstractOperator
	{
		public override int argCount
		{
			get { return 2; }
		}

		public override int calc( int[] args )
		{
			return Math.Max( args[ 0 ], args[ 1 ] );
		}
	}


	protected class Min : AbstractOperator
	{
		public override int argCount
		{
			get { return 2; }
		}

		public override int calc( int[] args )
		{
			return Math.Min( args[ 0 ], args[ 1 ] );
		}
	}


	protected class Pow : AbstractOperator
	{
		public override int argCount
		{
			get { return 2; }
		}

		public override int calc( int[] args )
		{
			// Computed as a double, then cut to int, so "2 -1 pow" gives 0.
			return ( int )Math.Pow( args[ 0 ], args[ 1 ] );
		}
	}


	protected class Sqrt : AbstractOperator
	{
		public override int argCount
		{
			get { return 1; }
		}

		public override int calc( int[] args )
		{
			// Truncated, so "10 sqrt" gives 3.
			return ( int )Math.Sqrt( args[ 0 ] );
		}
	}
}
