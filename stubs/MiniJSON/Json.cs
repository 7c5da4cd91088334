// Stands in for MiniJSON (the small JSON reader/writer the game's scripts call as MiniJSON.Json).
// The work is handed on to System.Text.Json; what Deserialize gives has the shapes the callers
// cast to: Dictionary<string, object>, List<object>, long, double, string, bool and null.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Reads a JSON text. Text that is not JSON (or null) gives null, so callers keep their own
		/// value when the cast fails.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}

			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
				{
					return toObject(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>
		/// Writes dictionaries as objects, lists as arrays and primitives as themselves.
		/// </summary>
		public static string Serialize(object obj)
		{
			return JsonSerializer.Serialize(obj);
		}

		private static object toObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				var dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					dict[p.Name] = toObject(p.Value);
				}
				return dict;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray())
				{
					list.Add(toObject(item));
				}
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				if (e.TryGetInt64(out l))
				{
					return l;
				}
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
