/*
 * Converts between CSV text and a string[,] indexed as [column, row]. The public deserialize
 * splits text into non-empty lines, strips one leading and one trailing double quote per line,
 * splits fields on the quote-comma-quote sequence and pads short rows with empty strings.
 * serialize writes such an array back with every cell quoted.
 */
using System.Text.RegularExpressions;
using System;


/// <summary>
/// CSV関連.
/// 基本的には、2次元配列で処理しています.
/// </summary>
public class CSV
{
	/// <summary>
	/// Serializer.
	/// </summary>
	private class Serializer
	{
		// ================================================================
		// 公開関数
		// ================================================================
		/// <summary>
		/// CSVのシリアライズ.
		/// </summary>
		public string serialize(string delim = ",", string round = "\"")
		{
			if (!(_obj is string[,])) return string.Empty;
			string csv = string.Empty;
			// Matches the single delimiter left after the last cell so it can be swapped for a
			// newline; delim is used as a regex pattern as given.
			Regex remake_regex = new Regex(delim + "$");
			string[,] check_ = (_obj as string[,]);

			for (int y = 0; y < check_.GetLength(1); y++)
			{
				string line = string.Empty;
				for (int x = 0; x < check_.GetLength(0); x++)
				{
					// Example: a row with cells a and b builds "a","b", and the replacement below
					// turns it into "a","b" followed by a newline.
					line += round + check_[x, y] + round + delim;
				}
				csv += remake_regex.Replace(line, "\n");
			}
			return csv;
		}

		// ================================================================
		// 変数
		// ================================================================
		private object _obj;

		// ================================================================
		// システム
		// ================================================================
		/// <summary>
		/// Constructor.
		/// </summary>
		public Serializer(object obj)
		{
			_obj = obj;
		}
	}

	/// <summary>
	/// Parser.
	/// </summary>
	private class Parser
	{
		// ================================================================
		// 公開関数
		// ================================================================
		/// <summary>
		/// CSVのディシリアライズ.
		/// </summary>
		public object parse(string delim = ",", string round = "\"")
		{
			if (_csv == null) return null;

			// オブジェクト生成
			delim = round + delim + round;
			// Splits on CR and LF separately, so a CRLF ending leaves an empty entry that the pass
			// below drops together with real blank lines.
			string[] lines = _csv.Split(new char[] { '\r', '\n' });// 改行で分解

			// 空行削除
			int removed_count = 0;
			foreach (string line in lines)
			{
				if (string.IsNullOrEmpty(line))
				{
					removed_count++;
				}
			}
			// Sized from the first pass so the non-empty lines can be packed in order into an
			// exact-length array.
			string[] lines_ = new string[lines.Length - removed_count];
			int cur_idx = 0;
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i];
				if (!string.IsNullOrEmpty(line))
				{
					lines_[cur_idx] = line;
					cur_idx++;
				}
			}
			lines = lines_;
			lines_ = null;

			// 先頭と最後の文字列のダブルクオーテーションは処理対象外
			Regex check_regex = new Regex("^\"|\"$");

			// 配列の縦横幅を確定する
			int line_max = 0;
			for (int i = 0; i < lines.Length; i++)
			{
				// The outer quotes are removed by check_regex, not by round, and fields are split
				// on round+delim+round, so the line "a","b" becomes a","b and then the fields a
				// and b; a line without quotes such as a,b stays one field.
				string[] _tmp_lines = this.splitCsv(check_regex.Replace(lines[i], string.Empty), delim);
				line_max = Math.Max(line_max, _tmp_lines.Length);
			}

			// 配列生成
			string[,] csv = new string[line_max, lines.Length];
			// Pre-fills every cell so rows with fewer fields than the widest line read as empty
			// strings, never null.
			for (int j = 0; j < csv.GetLength(0); j++)
			{
				for (int i = 0; i < csv.GetLength(1); i++)
				{
					csv[j, i] = string.Empty;
				}
			}

			for (int i = 0; i < lines.Length; i++)
			{
				string[] tmp_array = this.splitCsv(check_regex.Replace(lines[i], string.Empty), delim);
				for (int j = 0; j < tmp_array.Length; j++)
				{
					csv[j, i] = tmp_array[j];
				}
			}
			return csv;
		}

		/// <summary>
		/// splitを使用してディリミタで分解します.
		/// delimtはString型です.
		/// </summary>
		private string[] splitCsv(string str, string delim)
		{
			return str.Split(new string[] { delim }, System.StringSplitOptions.None);
		}

		// ================================================================
		// 変数
		// ================================================================
		private string _csv;

		// ================================================================
		// システム
		// ================================================================
		/// <summary>
		/// Constructor.
		/// </summary>
		public Parser(string csv)
		{
			_csv = csv;
		}
	}

	// ========================================================
	// システム
	// ========================================================
	/// <summary>
	/// Constructor.
	/// </summary>
	public CSV()
	{

	}

	// 処理開始
	public static object deserialize(string csv)
	{
		if (csv == null) return null;
		CSV.Parser parser = new Parser(csv);
		return parser.parse();
	}
	public static string serialize(object obj)
	{
		// A null input gives null, while a non-null value that is not a string[,] gives an empty
		// string from Serializer.
		if (obj == null) return null;
		CSV.Serializer parser = new Serializer(obj);
		return parser.serialize();
	}
}
