// Part of the game server's stand-in: the asset bundles of the download host and of the app's
// StreamingAssets, made at run time from the plain text in the project's data/ folder, in the
// engine stand-in's bundle format (stubs/UnityEngine/AssetBundle.cs):
//   data/master/<path>.csv     a master table (the path a master driver's getResPaths() names),
//                              bundle "Master/<path>" whose main asset is a HeaderCSVObj named after
//                              the file; row 0 holds the column names
//   data/packs/<name>_<i>.txt  slice i of a pack (PathDef's pack path, as ResourcePack slices it):
//                              its ResourcePackHeader "header" lists the asset paths, one a line;
//                              the assets themselves are the engine's blank placeholders, but for a
//                              line "<path> <type>": an empty asset of that type, a TextAsset (what
//                              a pack saved to the device holds, e.g. voices) or a ScriptableObject
//                              class with no fields set
//   data/assets.txt            single resources (managed paths, one a line) whose bundle holds only
//                              a blank placeholder, or with " <type>" an empty asset of that type as
//                              its main asset (e.g. a BGM saved to the device, ErrorMessages);
//                              data/assets/<path>.json, where there is one, holds its fields
//   data/inapp.txt             the managed paths shipped in the app (StreamingAssets/Internal/jn/);
//                              every other bundle is downloaded and listed in the resource index
// The resource index "_resInfos" is a HeaderCSVObj with the columns key (the managed path with "/"
// made "_", as ResourceManager.createResInfoKey gives it), ver, crc (CRC-32 of the bundle's bytes,
// as WWW.LoadFromCacheOrDownload checks it) and isTerminal (1 for master tables: ResourceManager
// drops their bundle once the table has been handed out). Every bundle's version is the data's
// revision, which follows the data's content, so a changed table is downloaded again.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Hashing;
using System.Linq;
using System.Text;
using System.Text.Json;

public static class DataBundles
{
	const string MAGIC = "STANDIN-BUNDLE 1";
	const string RES_INFOS_NAME = "_resInfos";
	const string MASTER_PREFIX = "Master/";

	/// <summary>
	/// The project's data/ folder: by default the first "data" folder holding "master" found from the
	/// assembly's folder upward.
	/// </summary>
	public static string root = findRoot();

	static string _builtRoot;
	static Dictionary<string, byte[]> _bundles;		// managed path -> bundle bytes
	static Dictionary<string, string> _keys;		// resource key -> managed path
	static HashSet<string> _inApp;
	static int _revision;
	static uint _checkSum;

	/// <summary>
	/// The resource index's version: the server's header.revision.
	/// </summary>
	public static int revision { get { build(); return _revision; } }

	/// <summary>
	/// CRC-32 of the resource index's bundle: the server's header.checkSum.
	/// </summary>
	public static uint checkSum { get { build(); return _checkSum; } }

	/// <summary>
	/// The bundle at a download path as Resource.getCachePath names it ("jn/&lt;key&gt;_&lt;ver&gt;.bin"),
	/// or null when there is none of that version.
	/// </summary>
	public static byte[] get(string cdnPath)
	{
		build();
		if (cdnPath == null || !cdnPath.StartsWith("jn/") || !cdnPath.EndsWith(".bin")) return null;
		string name = cdnPath.Substring(3, cdnPath.Length - 3 - 4);
		int sep = name.LastIndexOf('_');
		if (sep <= 0) return null;
		int ver;
		if (!int.TryParse(name.Substring(sep + 1), out ver) || ver != _revision) return null;
		string managedPath;
		if (!_keys.TryGetValue(name.Substring(0, sep), out managedPath) || _inApp.Contains(managedPath)) return null;
		return _bundles[managedPath];
	}

	/// <summary>
	/// Writes the in-app bundles to &lt;streamingAssetsPath&gt;/Internal/jn/&lt;managed path&gt;.bin, where
	/// Resource.getInternalPath looks for them.
	/// </summary>
	public static void writeInApp(string streamingAssetsPath)
	{
		build();
		foreach (string managedPath in _inApp) {
			string file = Path.Combine(streamingAssetsPath, "Internal", "jn", managedPath + ".bin");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, _bundles[managedPath]);
		}
	}

	static string findRoot()
	{
		string dir = Path.GetDirectoryName(typeof(DataBundles).Assembly.Location);
		for (; dir != null; dir = Path.GetDirectoryName(dir)) {
			string data = Path.Combine(dir, "data");
			if (Directory.Exists(Path.Combine(data, "master"))) return data;
		}
		return null;
	}

	// ------------------------------------------------------------
	// the bundles of the current root, made once
	static void build()
	{
		if (_bundles != null && _builtRoot == root) return;
		Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();
		HashSet<string> terminal = new HashSet<string>();
		if (root != null) {
			string masterDir = Path.Combine(root, "master");
			if (Directory.Exists(masterDir)) {
				foreach (string file in Directory.GetFiles(masterDir, "*.csv", SearchOption.AllDirectories)) {
					string path = relative(masterDir, file);
					string managedPath = MASTER_PREFIX + path.Substring(0, path.Length - 4);
					bundles[managedPath] = tableBundle(Path.GetFileNameWithoutExtension(file), parseCsv(File.ReadAllText(file, Encoding.UTF8)));
					terminal.Add(managedPath);
				}
			}
			string packDir = Path.Combine(root, "packs");
			if (Directory.Exists(packDir)) {
				foreach (string file in Directory.GetFiles(packDir, "*.txt", SearchOption.AllDirectories)) {
					string path = relative(packDir, file);
					bundles[path.Substring(0, path.Length - 4)] = packBundle(readList(file));
				}
			}
			foreach (string line in readList(Path.Combine(root, "assets.txt"))) {
				string managedPath = line;
				string type = typeOf(ref managedPath);
				if (type != null) {
					KeyValuePair<string, KeyValuePair<string, byte[]>> asset = emptyAsset(assetName(managedPath), type);
					string fields = Path.Combine(root, "assets", managedPath + ".json");
					if (File.Exists(fields)) asset = new KeyValuePair<string, KeyValuePair<string, byte[]>>(asset.Key, new KeyValuePair<string, byte[]>(type, File.ReadAllBytes(fields)));
					bundles[managedPath] = bundle(assetName(managedPath), new KeyValuePair<string, KeyValuePair<string, byte[]>>[] { asset });
				} else {
					bundles[managedPath] = bundle(null, new KeyValuePair<string, KeyValuePair<string, byte[]>>[0]);
				}
			}
		}
		HashSet<string> inApp = new HashSet<string>(readList(root == null ? null : Path.Combine(root, "inapp.txt")).Where(bundles.ContainsKey));

		// the index lists every downloaded bundle; its version follows all of them
		List<string> external = bundles.Keys.Where(p => !inApp.Contains(p)).OrderBy(p => p, StringComparer.Ordinal).ToList();
		Crc32 crcAll = new Crc32();
		foreach (string managedPath in external) {
			crcAll.Append(Encoding.UTF8.GetBytes(managedPath + "\n"));
			crcAll.Append(bundles[managedPath]);
		}
		uint all = crcAll.GetCurrentHashAsUInt32();
		int rev = (int)(all & 0x7fffffff);
		if (rev == 0) rev = 1;
		List<string[]> index = new List<string[]>();
		index.Add(new string[] { "key", "ver", "crc", "isTerminal" });
		foreach (string managedPath in external) {
			index.Add(new string[] {
				key(managedPath),
				rev.ToString(),
				Crc32.HashToUInt32(bundles[managedPath]).ToString(),
				terminal.Contains(managedPath) ? "1" : "0",
			});
		}
		byte[] resInfos = tableBundle(RES_INFOS_NAME, index);
		bundles[RES_INFOS_NAME] = resInfos;

		Dictionary<string, string> keys = new Dictionary<string, string>();
		foreach (string managedPath in bundles.Keys) keys[key(managedPath)] = managedPath;

		_bundles = bundles;
		_keys = keys;
		_inApp = inApp;
		_revision = rev;
		_checkSum = Crc32.HashToUInt32(resInfos);
		_builtRoot = root;
	}

	// ResourceManager.createResInfoKey
	static string key(string managedPath)
	{
		return managedPath.Replace("/", "_");
	}

	static string relative(string dir, string file)
	{
		return Path.GetRelativePath(dir, file).Replace(Path.DirectorySeparatorChar, '/');
	}

	// the non-empty lines of a list file, trimmed; none when there is no such file
	static List<string> readList(string file)
	{
		List<string> ret = new List<string>();
		if (file == null || !File.Exists(file)) return ret;
		foreach (string line in File.ReadAllLines(file, Encoding.UTF8)) {
			string s = line.Trim();
			if (s.Length > 0) ret.Add(s);
		}
		return ret;
	}

	// a bundle whose main asset is a HeaderCSVObj holding these rows
	static byte[] tableBundle(string name, List<string[]> rows)
	{
		Dictionary<string, object> table = new Dictionary<string, object> {
			{ "_rows", rows.Select(r => new Dictionary<string, object> { { "_values", r } }).ToArray() },
		};
		return bundle(name, new KeyValuePair<string, KeyValuePair<string, byte[]>>[] {
			new KeyValuePair<string, KeyValuePair<string, byte[]>>(name, new KeyValuePair<string, byte[]>("HeaderCSVObj", JsonSerializer.SerializeToUtf8Bytes(table))),
		});
	}

	// a pack: its header lists the asset paths
	static byte[] packBundle(List<string> lines)
	{
		List<string> names = new List<string>();
		List<KeyValuePair<string, KeyValuePair<string, byte[]>>> assets = new List<KeyValuePair<string, KeyValuePair<string, byte[]>>>();
		foreach (string line in lines) {
			string name = line;
			string type = typeOf(ref name);
			if (type != null) assets.Add(emptyAsset(name, type));
			names.Add(name);
		}
		Dictionary<string, object> header = new Dictionary<string, object> { { "_names", names.ToArray() } };
		assets.Insert(0, new KeyValuePair<string, KeyValuePair<string, byte[]>>("header", new KeyValuePair<string, byte[]>("ResourcePackHeader", JsonSerializer.SerializeToUtf8Bytes(header))));
		return bundle(null, assets.ToArray());
	}

	// a list line "<name> <type>": the name alone, and the type (null for a line without one)
	static string typeOf(ref string line)
	{
		int sep = line.LastIndexOf(' ');
		if (sep < 0) return null;
		string type = line.Substring(sep + 1);
		line = line.Substring(0, sep).Trim();
		return type;
	}

	// an empty TextAsset, or a ScriptableObject with no fields set
	static KeyValuePair<string, KeyValuePair<string, byte[]>> emptyAsset(string name, string type)
	{
		byte[] body = type == "TextAsset" ? new byte[0] : Encoding.UTF8.GetBytes("{}");
		return new KeyValuePair<string, KeyValuePair<string, byte[]>>(name, new KeyValuePair<string, byte[]>(type, body));
	}

	// the asset's name in a single resource's bundle: the last part of its path
	static string assetName(string managedPath)
	{
		return managedPath.Substring(managedPath.LastIndexOf('/') + 1);
	}

	static byte[] bundle(string main, KeyValuePair<string, KeyValuePair<string, byte[]>>[] assets)
	{
		using (MemoryStream ms = new MemoryStream()) {
			StringBuilder head = new StringBuilder(MAGIC + "\n");
			if (main != null) head.Append("main " + main + "\n");
			write(ms, head.ToString());
			foreach (KeyValuePair<string, KeyValuePair<string, byte[]>> a in assets) {
				write(ms, "asset " + a.Key + " " + a.Value.Key + " " + a.Value.Value.Length + "\n");
				ms.Write(a.Value.Value, 0, a.Value.Value.Length);
				write(ms, "\n");
			}
			return ms.ToArray();
		}
	}

	static void write(Stream s, string text)
	{
		byte[] b = Encoding.UTF8.GetBytes(text);
		s.Write(b, 0, b.Length);
	}

	// comma-separated values; a field in double quotes may hold commas, line breaks and "" for a
	// quote; empty lines are skipped
	internal static List<string[]> parseCsv(string text)
	{
		List<string[]> lines = new List<string[]>();
		List<string> fields = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		bool any = false;
		text = text.TrimStart('\uFEFF');
		for (int i = 0; i < text.Length; ++i) {
			char ch = text[i];
			if (quoted) {
				if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); ++i; }
				else if (ch == '"') quoted = false;
				else field.Append(ch);
			} else if (ch == '"') {
				quoted = true;
				any = true;
			} else if (ch == ',') {
				fields.Add(field.ToString());
				field.Clear();
				any = true;
			} else if (ch == '\r') {
			} else if (ch == '\n') {
				if (any || field.Length > 0) {
					fields.Add(field.ToString());
					lines.Add(fields.ToArray());
				}
				fields.Clear();
				field.Clear();
				any = false;
			} else {
				field.Append(ch);
			}
		}
		if (any || field.Length > 0) {
			fields.Add(field.ToString());
			lines.Add(fields.ToArray());
		}
		return lines;
	}
}
