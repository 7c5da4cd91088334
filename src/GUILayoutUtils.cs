/*
 * Immediate-mode Unity GUI helpers, meant to be called inside OnGUI each frame: a popup made from
 * a button and a selection grid, numeric text fields that keep the old value on bad input, and
 * selection widgets. The widgets share AbstractSelection: init copies the list and builds one
 * label per item with getContent, each onGUI hands the labels and current index to the subclass's
 * drawing, and clicks go through onSel, which calls onSelected and moves the index.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;


public static class GUILayoutUtils {
	/// <summary>
	/// Holds a snapshot of the items, their labels and the selected index; subclasses only draw and
	/// report clicks through onSel.
	/// </summary>
	public abstract class AbstractSelection<T> {
		//==============================================
		// public.
		//==============================================
		public T cur {
			get {
				// Gives default(T) when nothing is loaded or the index is outside the items.
				if ( _contents == null || _index < 0 || _contents.Length <= _index ) return default( T );
				return _contents[ _index ];
			}
		}


		public int cnt {
			get {
				return _contents != null ? _contents.Length : 0;
			}
		}


		public virtual void init( List<T> list, Func<int, T, string> getContent, Action<int, T> onSelected )
		{
			_onSelected = onSelected;

			// With a null list or label function only the callback is stored, and any earlier
			// items and labels stay in place.
			if ( list == null || getContent == null ) return;

			// The list is copied, so items added to it after init are not shown.
			_contents = list.ToArray();
			_labels = new string[ _contents.Length ];
			int index = 0;
			foreach ( T c in _contents )
			{
				_labels[ index ] = getContent( index, c );
				++index;
			}
			_index = 0;
		}


		public virtual void init( List<T> list, Func<int, T, string> getContent, Action<int, T> onSelected, T startContent )
		{
			init( list, getContent, onSelected );
			// A start item not in the list falls back to index 0; onSel then fires onSelected for
			// it, so with [a, b, c] and start c the callback gets (2, c) during init.
			int findIndex = list.IndexOf( startContent );
			if ( findIndex < 0 ) findIndex = 0;
			onSel( findIndex );
		}


		public void onGUI( GUILayoutOption [] options = null, GUILayoutOption [] innerOptions = null )
		{
			if ( _contents == null || _labels == null ) return;
			onGUI( _labels, _index, options, innerOptions );
		}

		//==============================================
		// protected.
		//==============================================
		protected T[] _contents = null;
		protected string[] _labels = null;
		protected Action<int, T> _onSelected = null;
		protected int _index = 0;


		protected abstract void onGUI( string[] labels, int curIndex, GUILayoutOption [] options, GUILayoutOption [] innerOptions );


		protected virtual void onSel( int index )
		{
			// The index only moves when a callback is set; with no callback a click changes
			// nothing.
			if ( _onSelected != null && _contents.Length > index )
			{
				_onSelected( index, _contents[ index ] );
				_index = index;
			}
		}
	}



	//====================================================
	// public
	//====================================================
	public const int POPUP_SPACE_SIZE = 20;

	/// <summary>
	/// Clicking the button flips opened; while open, a one-column grid is drawn under it, indented
	/// by POPUP_SPACE_SIZE, and picking a different entry returns it and closes the popup.
	/// </summary>
	public static int popup( ref bool opened, int selectedIndex, string[] elementNames, params GUILayoutOption[] options )
	{
		GUILayout.BeginVertical();

		if ( selectedIndex >= elementNames.Length )
		{
			// Clamps an index past the end, so 5 with three names becomes 2.
			selectedIndex = elementNames.Length - 1;
		}
		
		if ( GUILayout.Button( "▼" + elementNames[ selectedIndex ], options ) )
		{
			opened = !opened;
		}
		
		if ( opened )
		{
			GUILayout.BeginHorizontal();
			GUILayout.Space( POPUP_SPACE_SIZE );
			int newIndex = GUILayout.SelectionGrid( selectedIndex, elementNames, 1 );
		
			if ( newIndex != selectedIndex )
			{
			    selectedIndex = newIndex;
			    opened = false;
			}
			
			GUILayout.EndHorizontal();
		}
		
		GUILayout.EndVertical();
		
		return selectedIndex;
	}


	public static uint uintField( uint value, params GUILayoutOption[] options )
	{
		// An emptied field reads as 0, and text that fails to parse, such as a typed minus sign,
		// leaves the value unchanged.
		string str = nonEmptyTextField( value.ToString(), "0" );
		uint v;
		bool s = uint.TryParse( str, out v );
		if ( s ) value = v;
		
		return value;
	}


	public static int intField( int value, params GUILayoutOption[] options )
	{
		string str = nonEmptyTextField( value.ToString(), "0" );
		int v;
		bool s = int.TryParse( str, out v );
		if ( s ) value = v;
		
		return value;
	}


	public static float floatField( float value, params GUILayoutOption[] options )
	{
		// F6 shows six decimals, so 1.5 appears as 1.500000.
		string str = nonEmptyTextField( value.ToString( "F6" ), "0.0" );
		float v;
		bool s = float.TryParse( str, out v );
		if ( s ) value = v;
		
		return value;
	}	


	public static string nonEmptyTextField( string value, string defaultValue )
	{
		string str = GUILayout.TextField( value );
		// Replacing an empty field with defaultValue means clearing it gives zero rather than a
		// parse failure.
		if ( string.IsNullOrEmpty( str ) ) str = defaultValue;
		
		return str;
	}


	/// <summary>
	/// Draws the labels as a row of buttons in a horizontal scroll view; the current one is shown
	/// in brackets and clicking it does nothing.
	/// </summary>
	public class Tab<T> : AbstractSelection<T> {
		Vector2 _scroll = Vector2.zero;


		protected override void onGUI( string[] labels, int curIndex, GUILayoutOption [] options, GUILayoutOption [] innerOptions )
		{
			_scroll = GUILayout.BeginScrollView( _scroll, options );
			GUILayout.BeginHorizontal( options );

			int index = 0;
			foreach ( string label in labels )
			{
				if ( index == curIndex )
				{
					GUILayout.Button( "[" + label + "]", innerOptions );
				}
				else
				{
					if ( GUILayout.Button( " " + label + " ", innerOptions ) )
					{
						onSel( index );
					}
				}

				++index;
			}
			
			GUILayout.EndHorizontal();
			GUILayout.EndScrollView();
		}
	}



	/// <summary>
	/// Draws the labels as a selection grid with _xCount columns inside a scroll view.
	/// </summary>
	public class SelectionList<T> : AbstractSelection<T> {
		const int X_COUNT_MIN = 1;
		Vector2 _pos = Vector2.zero;
		int _xCount = X_COUNT_MIN;


		public void init( List<T> list, Func<int, T, string> getContent, Action<int, T> onSelected, T startContent, int xCount )
		{
			init( list, getContent, onSelected, startContent );
			// The column count is set after the base init, and values below 1 become 1.
			_xCount = Mathf.Max( X_COUNT_MIN, xCount );
		}


		protected override void onGUI( string[] labels, int curIndex, GUILayoutOption [] options, GUILayoutOption [] innerOptions )
		{
			_pos = GUILayout.BeginScrollView( _pos, options );
			int newIndex = GUILayout.SelectionGrid( curIndex, labels, _xCount, innerOptions );
			GUILayout.EndScrollView();

			if ( newIndex != curIndex )
			{
				onSel( newIndex );
			}
		}
	}

	
	/// <summary>
	/// Multi-select list of toggles: _flgs holds one flag per item, and turning a toggle on calls
	/// onSel (which also moves the index) while turning it off calls onUnSel.
	/// </summary>
	public class ToggleList<T> : AbstractSelection<T> {
		//-------------------------------------------
		// public.
		//-------------------------------------------
		public bool isSelectedAll
		{
			get
			{
				if ( _flgs == null ) return false;
				foreach ( bool b in _flgs )
				{
					if ( !b ) return false;
				}
				return true;
			}
		}


		public void init( List<T> list, Func<int, T, string> getContent, Action<int, T> onSelected, Action<int, T> onUnSelected, List<T> startContents = null )
		{
			_onUnSelected = onUnSelected;

			init( list, getContent, onSelected );
			// With no items _flgs is not rebuilt.
			if ( list == null || list.Count <= 0) return;
			
			_flgs = new bool[ list.Count ];
			for ( int i = 0; i < _flgs.Length; ++i )
			{
				_flgs[ i ] = false;
			}

			if ( startContents != null )
			{
				startContents.ForEach( c => {
					int index = list.IndexOf( c );
					// A start item not in the list marks item 0 instead; each marked item fires
					// onSelected during init.
					if ( index < 0 ) index = 0;
					_flgs[ index ] = true;
					onSel( index );
				} );
			}
		}


		/// <summary>
		/// Only flags that actually change fire a callback, so calling setAll twice with the same
		/// value raises callbacks once.
		/// </summary>
		public void setAll(bool select) {
			if ( _flgs == null ) return;
			for ( int i = 0; i < _flgs.Length; ++i )
			{
				if ( _flgs[ i ] != select )
				{
					_flgs[ i ] = select;
					if ( select )
					{
						onSel( i );
					}
					else
					{
						onUnSel( i );
					}
				}
			}
		}


		protected override void onGUI( string[] labels, int curIndex, GUILayoutOption [] options, GUILayoutOption [] innerOptions )
		{
			_pos = GUILayout.BeginScrollView( _pos, options );

			int index = 0;
			foreach ( string label in labels )
			{
				// Drawing stops when there are more labels than flags.
				if ( _flgs.Length <= index ) break;

				bool flg = _flgs[ index ];
				bool newFlg = GUILayout.Toggle( flg, label, innerOptions );
				if ( newFlg != flg )
				{
					_flgs[ index ] = newFlg;

					if ( newFlg ) onSel( index );
					else onUnSel( index );
				}

				++index;
			}
			
			GUILayout.EndScrollView();
		}


		//-------------------------------------------
		// protected.
		//-------------------------------------------
		protected bool[] _flgs = null;
		Action<int, T> _onUnSelected = null;
		Vector2 _pos = Vector2.zero;


		void onUnSel( int index )
		{
			if ( _contents == null ) return;

			Sys.assert( _contents.Length > index, "out of range index. contents" );
			if ( _onUnSelected != null )
			{
				_onUnSelected( index, _contents[ index ] );
			}
		}
	}



	/// <summary>
	/// onSel clears every flag first, firing onUnSelected for each one that was on, then sets only
	/// the chosen one, so at most one toggle stays on. When a toggle is clicked on, its flag is
	/// already set, so it gets onUnSelected and then onSelected.
	/// </summary>
	public class SingleToggleList<T> : ToggleList<T> {


		protected override void onSel( int index )
		{
			setAll( false );
			_flgs[ index ] = true;
			if ( _onSelected != null && _contents.Length > index )
			{
				_onSelected( index, _contents[ index ] );
				_index = index;
			}
		}
	}
}
