/*
 * Post-processes game API responses. A transport failure or a nonzero header errorCode becomes an
 * ErrorManager error. Otherwise the header's server data, resource version and time are applied,
 * and the body is handed to ServerSaveDataManager. Server codes map to ErrorManager.ERROR values
 * through the static ERROR_DEFS table, and transport failures become
 * ERROR_CODE_NETWORK_PROC_FAILED plus the HTTP status. An errorMessage made of '$'-separated
 * fields can override the code and dialog texts. With skipError, errors are neither shown nor
 * reported, but a failed header still marks the response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class NetworkTaskGameCommon : INetworkPostTask
{
    /// <summary>
    /// These values come from the response header's errorCode; 0 means success, and every nonzero
    /// value fails parseHeader.
    /// </summary>
    public const uint ERROR_CODE_NO_ERROR                       = 0;
    public const uint ERROR_CODE_UNKNOWN                        = 1;
    public const uint ERROR_CODE_INVALID_REQUEST_PARAM          = 2;
    public const uint ERROR_CODE_INVALID_DATA                   = 3;
    public const uint ERROR_CODE_INVALID_ARGUMENT               = 4;
    public const uint ERROR_CODE_INVALID_OPERATION              = 5;
    public const uint ERROR_CODE_DUPLICATE_ACCOUNT              = 6;
    public const uint ERROR_CODE_SESSION_EXPIRED                = 7;
    public const uint ERROR_CODE_REQUIRE_APP_UPDATE             = 8;
    public const uint ERROR_CODE_ACCOUNT_BAN                    = 9;
    public const uint ERROR_CODE_MAINTENANCE                    = 10;

    // 共通エラー
    public const uint ERROR_CODE_COMMON_NO_RETURN               = 21;
    public const uint ERROR_CODE_COMMON_RETURN_TITLE            = 22;
    public const uint ERROR_CODE_COMMON_RETURN_WORLDMAP         = 23;
    public const uint ERROR_CODE_COMMON_RETURN_RANKERS_UNION    = 24;
    public const uint ERROR_CODE_COMMON_DELETE_BATTLE_LOG       = 25;
    public const uint ERROR_CODE_COMMON_RELOAD_WORLDMAP         = 26;
    public const uint ERROR_CODE_COMMON_RELOAD_RANKERS_UNION    = 27;
    public const uint ERROR_CODE_COMMON_RELOAD_MAINGAME         = 28;
    public const uint ERROR_CODE_COMMON_RESET                   = 29; // ゲーム完全初期化

    // ダンジョンエラー
    public const uint ERROR_CODE_DUNGEON_CLOSED                 = 101;
    public const uint ERROR_CODE_DUNGEON_ENDED                  = 102;
    public const uint ERROR_CODE_DUNGEON_UPDATED                = 103;
    public const uint ERROR_CODE_INVALID_DUNGEON_INVITE_CODE    = 104;
    public const uint ERROR_CODE_DUNGEON_INVITE_COUNT_OVER      = 105;
    public const uint ERROR_CODE_DUNGEON_INVITE_DISSOLUTION     = 106;
    public const uint ERROR_CODE_DUNGEON_SESSION_EXPIRED        = 107;
    public const uint ERROR_CODE_HERO_DUNGEON_ENDED             = 108;
    public const uint ERROR_CODE_INVALID_BATTLE_LOG             = 109;
    public const uint ERROR_CODE_DUNGEON_REQUIRE_FAILED         = 110;

    // シリアルコードエラー
    public const uint ERROR_CODE_INVALID_SERIAL_CODE            = 201;
    public const uint ERROR_CODE_USED_SERIAL_CODE               = 202;

    // 招待コードエラー
    public const uint ERROR_CODE_INVALID_INVITE_CODE            = 301;

    // takeoverエラー
    public const uint ERROR_CODE_TAKEOVER_MISSING               = 401;

    // ショップエラー
    public const uint ERROR_CODE_SHOP_CLOSED                    = 501;

    // ネットワークエラー
    public const uint ERROR_CODE_NETWORK_PROC_FAILED            = 1001; // + statusCode

    /// <summary>
    /// Keys are boxed uint codes, so lookups must also pass a uint. Codes absent from the table,
    /// such as 1, 2, 4, 5, 6 or 1504, end up as ERROR.UNKNOWN.
    /// </summary>
    private static readonly System.Collections.Hashtable ERROR_DEFS;

    /// <summary>
    /// Suppresses error dialogs, error reports and the resource-version check. It does not stop a
    /// failing header from setting errorMessage.
    /// </summary>
    private bool _skipError;
    
    public NetworkTaskGameCommon(bool skipError = false)
    {
        _skipError = skipError;
    }
    
    static NetworkTaskGameCommon ()
    {
        System.Collections.Hashtable defs = new System.Collections.Hashtable();
        defs.Add(ERROR_CODE_INVALID_DATA, ErrorManager.ERROR.INVALID_DATA);
        defs.Add(ERROR_CODE_SESSION_EXPIRED, ErrorManager.ERROR.SESSION_EXPIRED);
        defs.Add(ERROR_CODE_REQUIRE_APP_UPDATE, ErrorManager.ERROR.REQUIRE_APP_UPDATE);
        defs.Add(ERROR_CODE_ACCOUNT_BAN, ErrorManager.ERROR.ACCOUNT_BAN);
        defs.Add(ERROR_CODE_MAINTENANCE, ErrorManager.ERROR.MAINTENANCE);
        defs.Add(ERROR_CODE_COMMON_NO_RETURN, ErrorManager.ERROR.COMMON_NO_RETURN);
        defs.Add(ERROR_CODE_COMMON_RETURN_TITLE, ErrorManager.ERROR.COMMON_RETURN_TITLE);
        defs.Add(ERROR_CODE_COMMON_RETURN_WORLDMAP, ErrorManager.ERROR.COMMON_RETURN_WORLDMAP);
        defs.Add(ERROR_CODE_COMMON_RETURN_RANKERS_UNION, ErrorManager.ERROR.COMMON_RETURN_RANKERS_UNION);
        defs.Add(ERROR_CODE_COMMON_DELETE_BATTLE_LOG, ErrorManager.ERROR.COMMON_DELETE_BATTLE_LOG);
        defs.Add(ERROR_CODE_COMMON_RELOAD_WORLDMAP, ErrorManager.ERROR.COMMON_RELOAD_WORLDMAP);
        defs.Add(ERROR_CODE_COMMON_RELOAD_RANKERS_UNION, ErrorManager.ERROR.COMMON_RELOAD_RANKERS_UNION);
        defs.Add(ERROR_CODE_COMMON_RELOAD_MAINGAME, ErrorManager.ERROR.COMMON_RELOAD_MAINGAME);
        defs.Add(ERROR_CODE_COMMON_RESET, ErrorManager.ERROR.COMMON_RESET);
        defs.Add(ERROR_CODE_DUNGEON_CLOSED, ErrorManager.ERROR.DUNGEON_CLOSED);
        defs.Add(ERROR_CODE_INVALID_DUNGEON_INVITE_CODE, ErrorManager.ERROR.INVALID_DUNGEON_INVITE_CODE);
        defs.Add(ERROR_CODE_DUNGEON_INVITE_COUNT_OVER, ErrorManager.ERROR.DUNGEON_INVITE_COUNT_OVER);
        defs.Add(ERROR_CODE_DUNGEON_INVITE_DISSOLUTION, ErrorManager.ERROR.DUNGEON_INVITE_DISSOLUTION);
        defs.Add(ERROR_CODE_INVALID_SERIAL_CODE, ErrorManager.ERROR.INVALID_SERIAL_CODE);
        defs.Add(ERROR_CODE_USED_SERIAL_CODE, ErrorManager.ERROR.USED_SERIAL_CODE);
        defs.Add(ERROR_CODE_INVALID_INVITE_CODE, ErrorManager.ERROR.INVALID_INVITE_CODE);
        defs.Add(ERROR_CODE_DUNGEON_SESSION_EXPIRED, ErrorManager.ERROR.DUNGEON_SESSION_EXPIRED);
        defs.Add(ERROR_CODE_HERO_DUNGEON_ENDED, ErrorManager.ERROR.HERO_DUNGEON_ENDED);
        defs.Add(ERROR_CODE_DUNGEON_ENDED, ErrorManager.ERROR.DUNGEON_ENDED);
        defs.Add(ERROR_CODE_INVALID_BATTLE_LOG, ErrorManager.ERROR.INVALID_BATTLE_LOG);
        defs.Add(ERROR_CODE_DUNGEON_REQUIRE_FAILED, ErrorManager.ERROR.DUNGEON_REQUIRE_FAILED);
        defs.Add(ERROR_CODE_TAKEOVER_MISSING, ErrorManager.ERROR.TAKEOVER_MISSING);
        defs.Add(ERROR_CODE_SHOP_CLOSED, ErrorManager.ERROR.SHOP_CLOSED);
        defs.Add(ERROR_CODE_NETWORK_PROC_FAILED, ErrorManager.ERROR.NETWORK_PROC_FAILED);
        ERROR_DEFS = defs;
    }

    public void postProcess(ref NetworkResponse response)
    {
        // A non-null errorMessage means the transport, or a post task that ran earlier, has
        // already failed the response.
        if (response.errorMessage != null) {
            postProcessFail(ref response);
        } else {
            postProcessSuccess(ref response);
        }
    }

    private void postProcessSuccess(ref NetworkResponse response)
    {
        // The body must already be a dictionary here; the assert fires on any other type.
        Dictionary<string, object> res = response.body as Dictionary<string, object>;
        Sys.assert(res != null, "response is null.");
        if (!parseHeader(res)) {
            // Setting errorMessage marks the response as failed for later handling, and the body
            // is then neither parsed nor stored.
            response.errorMessage = "parseHeader error.";
            return;
        }
        parseBody(res);
    }

    private bool parseHeader(Dictionary<string, object> response)
    {
        Dictionary<string, object> header = DataParser.parse<Dictionary<string, object>>(response, "header");
        uint errorCode = DataParser.parse<uint>(header, "errorCode");
        // Any nonzero code fails the request. The optional text fields default to empty strings
        // and are passed to procError, where an empty value adds nothing to the dialog options.
        if (errorCode > 0) {
            string errorMessage = DataParser.parse<string>(header, "errorMessage", string.Empty);
            string errorDialogTitle = DataParser.parse<string>(header, "errorDialogTitle", string.Empty);
            string errorDialogMessage = DataParser.parse<string>(header, "errorDialogMessage", string.Empty);
            string errorOpenURL = DataParser.parse<string>(header, "errorOpenURL", string.Empty);
            procError(errorCode, errorMessage, errorDialogTitle, errorDialogMessage, errorOpenURL);
            return false;
        }

        // サーバーのリソースバージョンと一致しない場合はエラーを表示
        DataManager dataManager = SingletonBase<DataManager>.getInstance();
        if (dataManager != null) {
            SystemData systemData = dataManager.system.getData();
            // Server header data is stored before the version check, so it is applied even when
            // the check then fails.
            systemData.deserializeServerHeader(header);

            ResourceManager resourceManager = SingletonBaseWithGameObject<ResourceManager>.getInstance();
            int resourceVer = resourceManager.resInfoVer;
            // バージョンが-1の場合はチェックしない
            if (!_skipError && resourceVer != -1 && resourceVer != systemData.svrResVer) {
                ErrorManager errorManager = SingletonBase<ErrorManager>.getInstance();
                errorManager.error(ErrorManager.ERROR.RESOURCE_UNMATCH, null);
                return false;
            }
        }

        // The server timestamp is handed to TimeManager through the callback form of
        // DataParser.parse; a missing TimeManager instance is tolerated.
        DataParser.parse<uint>(header, "time", (uint time) => {
            TimeManager timeManager = SingletonBaseWithGameObject<TimeManager>.getInstance();
            if (timeManager == null) return;
            timeManager.setServerTimestamp(time);
        });

        return true;
    }

    /// <summary>
    /// Always returns true; the body dictionary is passed whole to ServerSaveDataManager.update
    /// through the parser callback.
    /// </summary>
    private bool parseBody(Dictionary<string, object> response)
    {
        DataParser.parse<Dictionary<string, object>>(response, "body", (Dictionary<string, object> body) => {
            ServerSaveDataManager serverSaveDataManager = SingletonBase<ServerSaveDataManager>.getInstance();
            serverSaveDataManager.update(body);
        });

        return true;
    }

    /// <summary>
    /// Reads the HTTP status from the "STATUS" header, or else from the first header value
    /// containing "HTTP/". Example: "HTTP/1.1 404 Not Found" splits on spaces to "404", giving 1001
    /// + 404 = 1405. No headers, fewer than two fields or a non-numeric second field leave the
    /// status at 0, and the method returns 1001.
    /// </summary>
    private uint parseErrorCode(ref NetworkResponse response)
    {
        uint statusCode = 0;
        if (response != null) {
            Dictionary<string, string> headers = response.headers;
            if (headers != null) {
                string status = null;
                if (!headers.TryGetValue("STATUS", out status)) {
                    foreach (KeyValuePair<string, string> pair in headers) {
                        if (0 <= pair.Value.IndexOf("HTTP/")) {
                            status = pair.Value;
                            break;
                        }
                    }
                }
                if (status != null) {
                    string[] statuses = status.Split(' ');
                    if (statuses.Length >= 2) {
                        try {
                            statusCode = uint.Parse(statuses[1]);
                        } catch {
                        }
                    }
                }
            }
        }
        return ERROR_CODE_NETWORK_PROC_FAILED + statusCode;
    }

    private void postProcessFail(ref NetworkResponse response)
    {
        // The code comes from the HTTP status, but procError may still replace it with one
        // embedded in errorMessage.
        procError(parseErrorCode(ref response), response.errorMessage);
    }

    private const char ERROR_INFO_SEPARATOR = '$'; 
    private const char STATUS_CODE_SEPARATOR = ' '; 
    private const char STATUS_CODE_SEPARATOR_IOS = ':'; 

    private void procError(uint errorCode, string errorMessage = null, string errorDialogTitle = null, string errorDialogMessage = null, string errorOpenURL = null)
    {
        // エラースキップ指定時はここで終了
        if (_skipError)
        {
            return;
        }
        // Fields override in order: 0 is the message, 1 the code, 2 the title, 3 the dialog text
        // and 4 the URL; extra fields are ignored. Example: "x$23$Title$Body" sets code 23, title
        // "Title" and dialog "Body", with no URL. Field 1 must be a decimal number, because
        // UInt32.Parse throws otherwise.
        if (!String.IsNullOrEmpty(errorMessage)) {
            string[] errors = errorMessage.Split(ERROR_INFO_SEPARATOR);
            if (errors.Length >= 5) {
                errorCode = UInt32.Parse(errors[1]);
                errorDialogTitle = errors[2];
                errorDialogMessage = errors[3];
                errorOpenURL = errors[4];
            } else if (errors.Length >= 4) {
                errorCode = UInt32.Parse(errors[1]);
                errorDialogTitle = errors[2];
                errorDialogMessage = errors[3];
            } else if (errors.Length >= 3) {
                errorCode = UInt32.Parse(errors[1]);
                errorDialogTitle = errors[2];
            } else if (errors.Length >= 2) {
                errorCode = UInt32.Parse(errors[1]);
            }
            errorMessage = errors[0];
        }

        Dictionary<string, object> option = new Dictionary<string, object>();
        // The numeric code goes into the options only when it has no ERROR_DEFS entry; for
        // example, 1405 adds "errorCode":"1405".
        if (!ERROR_DEFS.ContainsKey(errorCode)) {
            option.Add("errorCode", errorCode.ToString());
        }
        if (!String.IsNullOrEmpty(errorDialogTitle)) {
            option.Add("title", errorDialogTitle);
        }
        if (!String.IsNullOrEmpty(errorDialogMessage)) {
            option.Add("msg", errorDialogMessage);
        }
        if (!String.IsNullOrEmpty(errorOpenURL)) {
            option.Add("openURL", errorOpenURL);
        }
        // optionData is the JSON of the entries above and is produced even when none were added.
        string optionData = null;
        if (option != null) {
            optionData = MiniJSON.Json.Serialize(option);
        }

        ErrorManager.ERROR error = ErrorManager.ERROR.UNKNOWN;

        // Unmapped codes fall back to ERROR.UNKNOWN and are also reported through throwError, with
        // the options JSON attached, before the error is shown.
        if (ERROR_DEFS.ContainsKey(errorCode)) {
            error = (ErrorManager.ERROR)ERROR_DEFS[errorCode];
        } else {
            error = ErrorManager.ERROR.UNKNOWN;
            SmartBeat.SmartBeat.throwError("Network Undefined Error.", new []{
                new SmartBeat.SmartBeat.ExtraData(){key="option",value=optionData}
            });
        }

        ErrorManager errorManager = SingletonBase<ErrorManager>.getInstance();
        errorManager.error(error, optionData);
    }
}
