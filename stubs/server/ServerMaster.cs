// Part of the game server's stand-in (see GameServer.cs): the master tables the server shares with
// the client, read from the project's data/master/<path>.csv (the path a master driver's
// getResPaths() names; row 0 holds the column names), and the server's own tables in
// data/server/<name>.csv (the same form).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class ServerMaster
{
	string _dir;
	Dictionary<string, List<Dictionary<string, string>>> _tables = new Dictionary<string, List<Dictionary<string, string>>>();

	public ServerMaster(string dataRoot, string folder = "master")
	{
		_dir = dataRoot == null ? null : Path.Combine(dataRoot, folder);
	}

	/// <summary>
	/// The rows of a table, each by column name; empty when the project has no such table.
	/// </summary>
	public List<Dictionary<string, string>> rows(string path)
	{
		List<Dictionary<string, string>> ret;
		if (_tables.TryGetValue(path, out ret)) return ret;
		ret = new List<Dictionary<string, string>>();
		string file = _dir == null ? null : Path.Combine(_dir, path + ".csv");
		if (file != null && File.Exists(file)) {
			List<string[]> lines = DataBundles.parseCsv(File.ReadAllText(file, Encoding.UTF8));
			for (int r = 1; r < lines.Count; ++r) {
				Dictionary<string, string> row = new Dictionary<string, string>();
				for (int c = 0; c < lines[0].Length && c < lines[r].Length; ++c) {
					row[lines[0][c]] = lines[r][c];
				}
				ret.Add(row);
			}
		}
		_tables[path] = ret;
		return ret;
	}

	/// <summary>
	/// The first row whose column holds the value, or null.
	/// </summary>
	public Dictionary<string, string> find(string path, string column, string value)
	{
		foreach (Dictionary<string, string> row in rows(path)) {
			string v;
			if (row.TryGetValue(column, out v) && v == value) return row;
		}
		return null;
	}

	public bool has(string path, string column, uint value)
	{
		return find(path, column, value.ToString()) != null;
	}

	public static uint toUint(Dictionary<string, string> row, string column, uint defaultValue = 0)
	{
		string v;
		uint ret;
		if (row == null || !row.TryGetValue(column, out v) || !uint.TryParse(v, out ret)) return defaultValue;
		return ret;
	}
}
