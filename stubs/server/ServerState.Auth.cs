// Part of the game server's stand-in (see GameServer.cs): what the accounts need beyond a run, and
// the service's web pages that the game opens. The accounts, and the settings of the service
// (isEndService: the service has ended, the game then offers the repayment; periodStart: the start
// of the one period of the dungeons and the ranking season, in the client's time), are kept in
// <data folder>/server/state.json, so that a player who comes back with the same data folder
// finds the account made before. The pages: the take-over registration (auth/get_register_url,
// opened on the old device with its UUID: it gives the account's take-over code), the take-over
// login (auth/get_update_login_url, opened on the new device with its UUID: given the code, the
// account moves to that UUID at auth/update_login), the contact page (auth/get_support_param) and
// the repayment page (auth/close_support).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;

public partial class ServerState
{
	string _file;
	bool _isEndService;
	// the new device's UUID -> the account that its take-over page was given the code of
	Dictionary<string, Account> _takeOvers = new Dictionary<string, Account>();

	// where the pages are served (the stand-in's own URL)
	public string baseUrl { get; set; }

	public bool isEndService { get { return _isEndService; } }

	/// <summary>
	/// Keeps the accounts and the settings in folder/server/state.json, reading what is there.
	/// </summary>
	public void keepIn(string folder)
	{
		_file = Path.Combine(folder, "server", "state.json");
		if (!File.Exists(_file)) return;
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(_file))) {
			Dictionary<string, object> state = (Dictionary<string, object>)fromJson(doc.RootElement);
			object end;
			_isEndService = state.TryGetValue("isEndService", out end) && end is bool && (bool)end;
			object start;
			DateTime from;
			if (state.TryGetValue("periodStart", out start) && start is string && parseTime((string)start, out from)) _periodStart = from;
			object accounts;
			if (!state.TryGetValue("accounts", out accounts) || accounts == null) return;
			foreach (Dictionary<string, object> a in (List<object>)accounts) {
				Account account = new Account {
					uuid = (string)a["uuid"], playerId = num(a, "playerId"), inviteCode = (string)a["inviteCode"],
					inviteCount = num(a, "inviteCount"), localSaveCryptKey = (string)a["localSaveCryptKey"],
					saveDataBackup = text(a, "saveDataBackup"), notificationId = text(a, "notificationId"),
					takeOverCode = text(a, "takeOverCode"), player = (Dictionary<string, object>)a["player"],
					nextUid = num(a, "nextUid"), nextGiftId = num(a, "nextGiftId"),
					serialCodes = ((List<object>)a["serialCodes"]).Cast<string>().ToList(),
				};
				_accounts[account.uuid] = account;
				_nextPlayerId = Math.Max(_nextPlayerId, account.playerId + 1);
			}
		}
	}

	public void save()
	{
		if (_file == null) return;
		List<object> accounts = _accounts.Values.Select(a => (object)new Dictionary<string, object> {
			{ "uuid", a.uuid }, { "playerId", a.playerId }, { "inviteCode", a.inviteCode }, { "inviteCount", a.inviteCount },
			{ "localSaveCryptKey", a.localSaveCryptKey }, { "saveDataBackup", a.saveDataBackup }, { "notificationId", a.notificationId },
			{ "takeOverCode", a.takeOverCode }, { "player", a.player }, { "nextUid", a.nextUid }, { "nextGiftId", a.nextGiftId }, { "serialCodes", a.serialCodes },
		}).ToList();
		Directory.CreateDirectory(Path.GetDirectoryName(_file));
		// written whole, then put in place: a reader never sees half a file
		File.WriteAllText(_file + ".new", JsonSerializer.Serialize(new Dictionary<string, object> {
			{ "isEndService", _isEndService }, { "periodStart", _periodStart.ToString(TIME_FORMAT) }, { "accounts", accounts },
		}));
		File.Move(_file + ".new", _file, true);
	}

	// whole numbers as uint where they fit, as the handlers keep them
	static object fromJson(JsonElement e)
	{
		switch (e.ValueKind) {
		case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => fromJson(p.Value));
		case JsonValueKind.Array: return e.EnumerateArray().Select(fromJson).ToList();
		case JsonValueKind.String: return e.GetString();
		case JsonValueKind.True: return true;
		case JsonValueKind.False: return false;
		case JsonValueKind.Number:
			uint u;
			long l;
			if (e.TryGetUInt32(out u)) return u;
			if (e.TryGetInt64(out l)) return l;
			return e.GetDouble();
		default: return null;
		}
	}

	static string text(Dictionary<string, object> d, string key)
	{
		object v;
		return d.TryGetValue(key, out v) ? v as string : null;
	}

	// ------------------------------------------------------------
	// auth paths
	ApiResult pageUrl(string key, string page)
	{
		return answer("auth", new Dictionary<string, object> { { key, baseUrl + "web/" + page } });
	}

	ApiResult supportParam(Call c)
	{
		return answer("auth", new Dictionary<string, object> {
			{ "supportParam", new Dictionary<string, object> { { "url", baseUrl + "web/support?player=" + c.account.playerId } } },
		});
	}

	// auth/update_login: the account whose code the take-over page was given moves to this UUID;
	// its backup and the key that the backup is crypted with come back
	ApiResult updateLogin(Call c)
	{
		string uuid = nativeUuid(c.get("native_session_id"));
		if (uuid == null) return badSession();
		Account account;
		if (!_takeOvers.TryGetValue(uuid, out account)) return error(401, "nothing to take over");	// TAKEOVER_MISSING
		_takeOvers.Remove(uuid);
		_accounts.Remove(account.uuid);
		account.uuid = uuid;
		_accounts[uuid] = account;
		return answer("auth", new Dictionary<string, object> {
			{ "saveData", account.saveDataBackup }, { "localSaveCryptKey", account.localSaveCryptKey },
		});
	}

	// auth/close_support: once the service has ended, the repayment page of the device's account
	ApiResult closeSupport(Call c)
	{
		string uuid = nativeUuid(c.get("native_session_id"));
		if (uuid == null) return badSession();
		if (!_isEndService) return error(GameServer.ERROR_INVALID_OPERATION, "service has not ended");
		Account account;
		string stones = _accounts.TryGetValue(uuid, out account)
			? "player " + account.playerId + ": stones " + num(account.player, "stone") + " (paid 0, free " + num(account.player, "stone") + ")"
			: "no account on this device";
		return answer("auth", new Dictionary<string, object> {
			{ "closeSupportHtml", html("Repayment", "The service has ended. " + stones + ".") },
		});
	}

	// ------------------------------------------------------------
	// pages: web/<name>?UUID=...
	public string page(string name, NameValueCollection query)
	{
		string uuid = query["UUID"];
		Account account;
		switch (name) {
		case "register":
			if (uuid == null || !_accounts.TryGetValue(uuid, out account)) return html("Take-over", "No account on this device.");
			if (account.takeOverCode == null) account.takeOverCode = randomText(12).ToUpperInvariant();
			return html("Take-over", "Take-over code: " + account.takeOverCode);
		case "update_login":
			if (uuid == null) return html("Take-over", "No device.");
			string code = query["code"];
			if (string.IsNullOrEmpty(code)) {
				return html("Take-over", "<form action=\"update_login\"><input type=\"hidden\" name=\"UUID\" value=\"" + WebUtility.HtmlEncode(uuid)
					+ "\"/>Take-over code: <input name=\"code\"/><input type=\"submit\"/></form>");
			}
			account = _accounts.Values.FirstOrDefault(a => a.takeOverCode == code.Trim().ToUpperInvariant());
			if (account == null) return html("Take-over", "No account has this code.");
			if (account.saveDataBackup == null) return html("Take-over", "The account has no saved data yet.");
			_takeOvers[uuid] = account;
			return html("Take-over", "Player " + account.playerId + " goes to this device. Go back to the game.");
		case "support":
			return html("Contact", "Contact for player " + WebUtility.HtmlEncode(query["player"] ?? "") + ".");
		}
		return null;
	}

	static string html(string title, string body)
	{
		return "<html><head><title>" + title + "</title></head><body>" + body + "</body></html>";
	}
}
