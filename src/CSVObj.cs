using UnityEngine;
using System;

/// <summary>
/// A table of text cells kept as an asset: rows of values, as read from a CSV sheet.
/// </summary>
public class CSVObj : ScriptableObject
{
	/// <summary>
	/// One line of the sheet.
	/// </summary>
	[Serializable]
	public class Row
	{
		[SerializeField] string[] _values;
		public string[] values { get { return _values; } }

		/// <summary>
		/// Index of the first cell equal to value, or -1.
		/// </summary>
		public int findIndex(string value)
		{
			return Array.IndexOf(_values, value);
		}
	}

	[SerializeField] Row[] _rows;
	public Row[] rows { get { return _rows; } }
}
