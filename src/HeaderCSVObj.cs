/*
 * Treats row 0 of a CSV as column names and reads or writes cells of the other rows by name.
 * forRows feeds each data row with the header to a callback, find and update resolve one column,
 * and parseValues gathers several named columns in the order given and hands them to a parser.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HeaderCSVObj : CSVObj
{
	///////////////////////////////////////////////
	//	public

	public const int HEADER_INDEX = 0;
	public Row header{
		get{
			return rows[HEADER_INDEX];
		}
	}

	public T parseValues<T>(string[] headerNames, Func<string[], T> parseValue, int index){
		int length = rows.Length;
		// With only the header row, or an index past the end, the parser gets an empty array
		// instead of row values.
		if(length <= 1 || length <= index)return parseValue(new string[]{});
		return parseValues<T>(headerNames, parseValue, header, rows[index]);
	}

	public void forRows(Action<Row, Row> act){
		if(act == null)return;
		// The header is skipped by reference comparison with row 0.
		foreach(var row in rows){
			//一番行目はheader
			if(row == header)continue;
			act(header, row);
		}
	}

	public static void find(Row header, Row row, string headerName, Action<string> setValue){
		string data = find(header, row, headerName);
		if(data == null)return;
		setValue(data);
	}

	public static string find(Row header, Row row, string headerName){
		if(header == null || row == null)return null;
		int index = header.findIndex(headerName);
		if(index == -1)return null;
		// A column missing from this row, as in a short row, gives null rather than throwing.
		if(index < 0 || row.values.Length <= index)return null;
		return row.values[index];
	}

	public static void update(Row header, Row row, string headerName, string newValue){
		if(header == null || row == null)return;
		int index = header.findIndex(headerName);
		if(index == -1)return;
		if(index < 0 || row.values.Length <= index)return;
		row.values[index] = newValue;
	}

	public static T parseValues<T>(string[] headerNames, Func<string[], T> parseValue, Row header, Row row){
		if(parseValue == null)return default(T);
		if(header == null || row == null)return parseValue(new string[]{});
		var keys = new List<int>();
		foreach(var name in headerNames){
			var k = header.findIndex(name);
			// Columns follow headerNames: with header id,name,hp and names hp,id, keys are 2,0 and
			// the parser receives the hp cell then the id cell.
			Sys.assert(k != -1, "key index is not found.:"+name);
			keys.Add(k);
		}
		var v = new List<string>();
		foreach(var i in keys)v.Add(row.values[i]);
		return parseValue(v.ToArray());
	}

	public static T[] parseValues<T>(string[] headerNames, Func<string[], T[]> parseValue, Row header, Row row){
		if(parseValue == null)return null;
		if(header == null || row == null)return parseValue(new string[]{});
		var keys = new List<int>();
		foreach(var name in headerNames){
			var k = header.findIndex(name);
			Sys.assert(k != -1, "key index is not found.");
			keys.Add(k);
		}
		var v = new List<string>();
		foreach(var i in keys)v.Add(row.values[i]);
		return parseValue(v.ToArray());
	}
}
