/*
 * Holds one data driver per TYPE value in an array indexed by that enum, and exposes each through
 * a typed property that casts the array slot. pull turns each PullParam into one queued action per
 * flag set on the driver's type bits (master, server save, local save), routes it to the matching
 * manager singleton, and runs the actions together through MultipleAction. push and save follow
 * the same pattern and end with one flush of the shared save file, then set _isUpdated.
 * requestServerBackup later reads that flag and compares the file's MD5 hash with the last one
 * seen. The UUID data lives in its own file under its own key.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// データ管理
/// </summary>
public class DataManager : SingletonBase<DataManager>
{
	/// <summary>The one data manager (as getInstance).</summary>
	public static DataManager Instance() { return getInstance(); }

	/// <summary>
	/// 種別
	/// </summary>
	public enum TYPE
	{
		// マスター
		MASTER_CARD,
		/// <summary>
		/// Each member's numeric value is used directly as an index into _drivers, so the order
		/// here fixes array positions, and initDrivers must fill a slot for every member.
		/// </summary>
		MASTER_ITEM,
		MASTER_ENEMY_FLOOR_SKILL,
		MASTER_ENEMY,
		MASTER_LOST,
		MASTER_DUNGEON_EVENT,
		MASTER_DUNGEON,
		MASTER_DUNGEON_REQUIRE,
		MASTER_DUNGEON_FLOOR_REQUIRE,
		MASTER_CONDITION,
		MASTER_CONDITION_SPEC,
		MASTER_LOCALE,
		MASTER_SOUND,
		MASTER_AVATAR,
		MASTER_RANKING,
		MASTER_PLAYER,
		MASTER_TREASURE_BOX,
		MASTER_EX_RANKER,
		MASTER_SHOP,
		MASTER_MISSION,
		MASTER_HELP,
		MASTER_WORMD_MAP_CONTINENT,
        MASTER_WORMD_MAP_FOG,
		MASTER_PRODUCT,
		MASTER_DECK_RECOMMEND,
		MASTER_UI_CONTROLL,
        MASTER_TUTORIAL_BASE,
        MASTER_TUTORIAL_MESSAGE,
        MASTER_TUTORIAL_REALPLAYER,
        MASTER_TUTORIAL,
		MASTER_STORY_MESSAGE,
		MASTER_STORY,
        MASTER_QUESTION,
		MASTER_CHECK_WORD,
		MASTER_MESSAGE,
		MASTER_STAFF,

		// ローカル専属
		UUID,
		AUTH,

		// ローカル＆サーバ共有
		PLAYER,
		DUNGEON,
		RANKING,
		NEWS,
		SYSTEM,
		BATTLE,
		BANNER,
		GACHA
	}

	/// <summary>
	/// Mater PullParam
	/// </summary>
	public class PullParam
	{
		/// <summary>
		/// masterPathKeys and masterOnlyCache are read only when the target driver has the MASTER
		/// bit; pull ignores them for server-save and local-save drivers.
		/// </summary>
		private TYPE _pullType;
		private string[] _masterPathKeys;
		private bool _masterOnlyCache;

		/// <summary>
		/// Empty constructor; callers set pullType and the other values through the properties
		/// after construction.
		/// </summary>
		public PullParam() { }

		/// <summary>
		/// pullType
		/// </summary>
		public TYPE pullType { get { return this._pullType; } set { this._pullType = value; } }

		/// <summary>
		/// masterPathKeys
		/// </summary>
		public string[] masterPathKeys { get { return this._masterPathKeys; } set { this._masterPathKeys = value; } }

		/// <summary>
		/// masterOnlyCache
		/// </summary>
		public bool masterOnlyCache { get { return this._masterOnlyCache; } set { this._masterOnlyCache = value; } }
	}

	// ----------------------------------------------------------
	//  local save variables
	// ----------------------------------------------------------

	/// <summary>
	/// uuid ローカルセーブファイル名
	/// </summary>
	private const string UUID_DATA_FILE_NAME = "uuidData.byte";

	/// <summary>
	/// セーブファイル名
	/// </summary>
	private const string SAVE_DATA_FILE_NAME = "saveData.byte";

	/// <summary>
	/// ドライバ
	/// </summary>
	private AbstractDriver[] _drivers;

	/// <summary>
	/// 更新されたかどうか
	/// </summary>
	private bool _isUpdated;

	/// <summary>
	/// ローカルのセーブデータのチェックサム管理変数
	/// </summary>
	private string _checkSum;

	// ----------------------------------------------------------

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public DataManager()
	{
		// Drivers are built eagerly here, so every typed property below can be read right away;
		// initDrivers does nothing if the array already exists.
		this.initDrivers();
	}

	/// <summary>
	/// カードマスターデータ
	/// </summary>
	public MasterCardDriver masterCard { get { return (MasterCardDriver)this.getDriver(TYPE.MASTER_CARD); } }

	/// <summary>
	/// アイテムマスターデータ
	/// </summary>
	public MasterItemDriver masterItem { get { return (MasterItemDriver)this.getDriver(TYPE.MASTER_ITEM); } }

	/// <summary>
	/// エネミーフロアスキルマスターデータ
	/// </summary>
	public MasterEnemyFloorSkillDriver masterEnemyFloorSkill { get { return (MasterEnemyFloorSkillDriver)this.getDriver(TYPE.MASTER_ENEMY_FLOOR_SKILL); } }

	/// <summary>
	/// エネミーマスターデータ
	/// </summary>
	public MasterEnemyDriver masterEnemy { get { return (MasterEnemyDriver)this.getDriver(TYPE.MASTER_ENEMY); } }

	/// <summary>
	/// ロストマスターデータ
	/// </summary>
	public MasterLostDriver masterLost { get { return (MasterLostDriver)this.getDriver(TYPE.MASTER_LOST); } }

	/// <summary>
	/// ダンジョンイベントマスターデータ
	/// </summary>
	public MasterDungeonEventDriver masterDungeonEvent { get { return (MasterDungeonEventDriver)this.getDriver(TYPE.MASTER_DUNGEON_EVENT); } }

	/// <summary>
	/// ダンジョンマスターデータ
	/// </summary>
	public MasterDungeonDriver masterDungeon { get { return (MasterDungeonDriver)this.getDriver(TYPE.MASTER_DUNGEON); } }

	/// <summary>
	/// ダンジョン条件マスターデータ
	/// </summary>
	public MasterDungeonRequireDriver masterDungeonRequire { get { return (MasterDungeonRequireDriver)this.getDriver(TYPE.MASTER_DUNGEON_REQUIRE); } }

	/// <summary>
	/// ダンジョン 階数別 条件マスターデータ
	/// </summary>
	public MasterDungeonFloorRequireDriver masterDungeonFloorRequire { get { return (MasterDungeonFloorRequireDriver)this.getDriver(TYPE.MASTER_DUNGEON_FLOOR_REQUIRE); } }

	/// <summary>
	/// プレイヤーステータス条件マスターデータ
	/// </summary>
	public MasterConditionDriver masterCondition { get { return (MasterConditionDriver)this.getDriver(TYPE.MASTER_CONDITION); } }

	/// <summary>
	/// 各キャラ別ステータス条件 マスターデータ
	/// </summary>
	public MasterConditionSpecDriver masterConditionSpec { get { return (MasterConditionSpecDriver)this.getDriver(TYPE.MASTER_CONDITION_SPEC); } }

	/// <summary>
	/// 国際化マスターデータ
	/// </summary>
	public MasterLocaleDriver masterLocale { get { return (MasterLocaleDriver)this.getDriver(TYPE.MASTER_LOCALE); } }

	/// <summary>
	/// サウンドエフェクトマスターデータ
	/// </summary>
	public MasterSoundDriver masterSound { get { return (MasterSoundDriver)this.getDriver(TYPE.MASTER_SOUND); } }

	/// <summary>
	/// アバターマスターデータ
	/// </summary>
	public MasterAvatarDriver masterAvatar { get { return (MasterAvatarDriver)this.getDriver(TYPE.MASTER_AVATAR); } }

	/// <summary>
	/// ランキングマスターデータ
	/// </summary>
	public MasterRankingDriver masterRanking { get { return (MasterRankingDriver)this.getDriver(TYPE.MASTER_RANKING); } }

	/// <summary>
	/// プレイヤーマスターデータ
	/// </summary>
	public MasterPlayerDriver masterPlayer { get { return (MasterPlayerDriver)this.getDriver(TYPE.MASTER_PLAYER); } }

	/// <summary>
	/// 宝箱データ
	/// </summary>
	public MasterTreasureBoxDriver masterTreasureBox { get { return (MasterTreasureBoxDriver)this.getDriver(TYPE.MASTER_TREASURE_BOX); } }

	/// <summary>
	/// 敵サンプルランカーマスターデータ
	/// </summary>
	public MasterExRankerDriver masterExRanker { get { return (MasterExRankerDriver)this.getDriver(TYPE.MASTER_EX_RANKER); } }

	/// <summary>
	/// ショップマスターデータ
	/// </summary>
	public MasterShopDriver masterShop { get { return (MasterShopDriver)this.getDriver(TYPE.MASTER_SHOP); } }

	/// <summary>
	/// ミッションマスターデータ
	/// </summary>
	public MasterMissionDriver masterMission { get { return (MasterMissionDriver)this.getDriver(TYPE.MASTER_MISSION); } }

	/// <summary>
	/// ヘルプマスターデータ
	/// </summary>
	public MasterHelpDriver masterHelp { get { return (MasterHelpDriver)this.getDriver(TYPE.MASTER_HELP); } }

	/// <summary>
	/// ワールドマップ大陸マスターデータ
	/// </summary>
	public MasterWorldMapContinentDriver masterWorldMapContinent { get { return (MasterWorldMapContinentDriver)this.getDriver(TYPE.MASTER_WORMD_MAP_CONTINENT); } }

    /// <summary>
    /// ワールドマップマップフォグマスターデータ
    /// </summary>
    public MasterWorldMapFogDriver masterWorldMapFog { get { return (MasterWorldMapFogDriver)this.getDriver(TYPE.MASTER_WORMD_MAP_FOG); } }

    /// <summary>
    /// product マスターデータ
    /// </summary>
    public MasterProductDriver masterProduct { get { return (MasterProductDriver)this.getDriver(TYPE.MASTER_PRODUCT); } }

	/// <summary>
	/// おすすめデッキマスターデータ
	/// </summary>
	public MasterDeckRecommendDriver masterDeckRecommend { get { return (MasterDeckRecommendDriver)this.getDriver(TYPE.MASTER_DECK_RECOMMEND); } }

    /// <summary>
    /// UIコントロール マスターデータ
    /// </summary>
    public MasterUIControllDriver masterUiControll { get { return (MasterUIControllDriver)this.getDriver(TYPE.MASTER_UI_CONTROLL); } }

    /// <summary>
    /// チュートリアルルートマスターデータ
    /// </summary>
    public MasterTutorialBaseDriver masterTutorialBase { get { return (MasterTutorialBaseDriver)this.getDriver(TYPE.MASTER_TUTORIAL_BASE); } }

    /// <summary>
    /// チュートリアルメッセージ マスターデータ
    /// </summary>
    public MasterTutorialMessageDriver masterTutorialMessage { get { return (MasterTutorialMessageDriver)this.getDriver(TYPE.MASTER_TUTORIAL_MESSAGE); } }

    /// <summary>
    /// チュートリアル実データ マスターデータ
    /// </summary>
    public MasterTutorialRealPlayerDriver masterTutorialRealPc { get { return (MasterTutorialRealPlayerDriver)this.getDriver(TYPE.MASTER_TUTORIAL_REALPLAYER); } }

    /// <summary>
    /// チュートリアル マスターデータ
    /// </summary>
    public MasterTutorialDriver masterTutorial { get { return (MasterTutorialDriver)this.getDriver(TYPE.MASTER_TUTORIAL); } }

    /// <summary>
    /// アンケート設定 マスターデータ
    /// </summary>
    public MasterQuestionDriver masterQuestion { get { return (MasterQuestionDriver)this.getDriver(TYPE.MASTER_QUESTION); } }

	/// <summary>
	/// ストーリーメッセージ マスターデータ
	/// </summary>
	public MasterStoryMessageDriver masterStoryMessage { get { return (MasterStoryMessageDriver)this.getDriver(TYPE.MASTER_STORY_MESSAGE); } }

	/// <summary>
	/// ストーリー マスターデータ
	/// </summary>
	public MasterStoryDriver masterStory { get { return (MasterStoryDriver)this.getDriver(TYPE.MASTER_STORY); } }
	
    /// <summary>
    /// マスタチェック用NG文字列定義 マスターデータ
    /// </summary>
    public MasterCheckWordDriver masterCheckWord { get { return (MasterCheckWordDriver)this.getDriver(TYPE.MASTER_CHECK_WORD); } }

	/// <summary>
	/// メッセージ マスターデータ
	/// </summary>
	public MasterMessageDriver masterMessage { get { return (MasterMessageDriver)this.getDriver(TYPE.MASTER_MESSAGE); } }

	/// <summary>
	/// スタッフ マスターデータ
	/// </summary>
    public MasterStaffDriver masterStaff { get { return (MasterStaffDriver)this.getDriver(TYPE.MASTER_STAFF); } }
	
	/// <summary>
	/// UUID ローカルデータ
	/// </summary>
	public UuidDriver uuid { get { return (UuidDriver)this.getDriver(TYPE.UUID); } }

	/// <summary>
	/// 認証 ローカルデータ
	/// </summary>
	public AuthDriver auth { get { return (AuthDriver)this.getDriver(TYPE.AUTH); } }

	/// <summary>
	/// プレイヤー データ
	/// </summary>
	public PlayerDriver player { get { return (PlayerDriver)this.getDriver(TYPE.PLAYER); } }

	/// <summary>
	/// ダンジョン データ
	/// </summary>
	public DungeonDriver dungeon { get { return (DungeonDriver)this.getDriver(TYPE.DUNGEON); } }

	/// <summary>
	/// ランキング データ
	/// </summary>
	public RankingDriver ranking { get { return (RankingDriver)this.getDriver(TYPE.RANKING); } }

	/// <summary>
	/// お知らせ データ
	/// </summary>
	public NewsDriver news { get { return (NewsDriver)this.getDriver(TYPE.NEWS); } }

	/// <summary>
	/// システム情報
	/// </summary>
	public SystemDriver system { get { return (SystemDriver)this.getDriver(TYPE.SYSTEM); } }

	/// <summary>
	/// バトル データ
	/// </summary>
	public BattleDriver battle { get { return (BattleDriver)this.getDriver(TYPE.BATTLE); } }

	/// <summary>
	/// バナー データ
	/// </summary>
	public BannerDriver banner { get { return (BannerDriver)this.getDriver(TYPE.BANNER); } }

	/// <summary>
	/// ガチャ データ
	/// </summary>
	public GachaDriver gacha { get { return (GachaDriver)this.getDriver(TYPE.GACHA); } }

	/// <summary>
	/// セーブデータのパス
	/// </summary>
    public static string saveDataPath { get { return Application.persistentDataPath + "/" + SAVE_DATA_FILE_NAME; } }
	
	/// <summary>
	/// UUIDデータのパス
	/// </summary>
	public static string uuidDataPath { get { return Application.persistentDataPath + "/" + UUID_DATA_FILE_NAME; } }

	/// <summary>
	/// リフレッシュ (ドライバを作り直す)
	/// </summary>
	public void refresh()
	{
		// システムドライバは作り直さずに引き継ぐ
		AbstractDriver tmpSystemDriver = this._drivers[(int)TYPE.SYSTEM];
		// initDrivers returns early when _drivers is non-null, so the array must be cleared first
		// or refresh would keep every old driver.
		this._drivers = null;
		this.initDrivers();
		// The saved SystemDriver instance replaces the fresh one, so system state survives a
		// refresh while every other driver starts over.
		this._drivers[(int)TYPE.SYSTEM] = tmpSystemDriver;
	}

	/// <summary>
	/// プル
	/// </summary>
	public void pull(System.Action<bool> onFinished, System.Action<float> setProgress, params PullParam[] pullParams)
	{
		// A null or empty request returns at once without calling onFinished, so a caller waiting
		// on that callback gets no notification.
		if (pullParams == null || pullParams.Length <= 0) return;

		// Each queued action receives a per-action finish callback and a per-action failure
		// callback from MultipleAction.
		List<System.Action<System.Action, System.Action>> execList = new List<System.Action<System.Action, System.Action>>();
		foreach (PullParam pullParam in pullParams)
		{
			// The lambdas below capture this local and run later inside MultipleAction, after the
			// loop has moved on.
			PullParam wrkPullParam = pullParam;

			AbstractDriver driver = this.getDriver(wrkPullParam.pullType);
			// A driver can have more than one type bit set, so the three checks are independent
			// and one PullParam may queue up to three actions.
			EnumBit32<AbstractDriver.DRIVER_TYPE> drvTypes = driver.typeBits;

			// マスタードライバの場合
			if (drvTypes.isUp(AbstractDriver.DRIVER_TYPE.MASTER))
			{
				Sys.assert(driver is IMasterDriver, "driver is not implement IMasterDriver.");
				IMasterDriver masterDriver = (IMasterDriver)driver;
				// Only the master path passes onFailedOne on, so a master pull is the only kind
				// here that can make the whole pull report false.
				execList.Add((System.Action onFinishedOne, System.Action onFailedOne) =>
				{
					// パラメータ情報を元に更新
					MasterDataManager.getInstance().pull(masterDriver, onFinishedOne, onFailedOne, wrkPullParam.masterPathKeys, wrkPullParam.masterOnlyCache);
				});
			}

			// サーバ同期セーブドライバの場合
			if (drvTypes.isUp(AbstractDriver.DRIVER_TYPE.SERVER_SAVE))
			{
				Sys.assert(driver is IServerSaveDriver, "driver is not implement IServerSaveDriver.");
				IServerSaveDriver serverDriver = (IServerSaveDriver)driver;
				execList.Add((System.Action onFinishedOne, System.Action onFailedOne) =>
				{
					// Only the finish callback is given to the server pull, so this path has no
					// way to signal failure to MultipleAction.
					ServerSaveDataManager.getInstance().pull(serverDriver, onFinishedOne);
				});
			}

			// ローカルセーブドライバの場合
			if (drvTypes.isUp(AbstractDriver.DRIVER_TYPE.LOCAL_SAVE))
			{
				Sys.assert(driver is ILocalSaveDriver, "driver is not implement ILocalSaveDriver.");
				ILocalSaveDriver localDriver = (ILocalSaveDriver)driver;
				// The crypt key is read when the action runs, not when it is queued, so auth data
				// must already be loaded by then, for example by an earlier pull.
				execList.Add((System.Action onFinishedOne, System.Action onFailedOne) =>
				{
					// ローカルセーブデータマネージャを使って更新
					string localSaveCryptKey = this.auth.get().localSaveCryptKey;
					Sys.assert(!string.IsNullOrEmpty(localSaveCryptKey), "save crypt key is null or empty.");
					// Every local-save driver reads from the same saveDataPath file.
					LocalSaveDataManager.getInstance().pull(saveDataPath, localDriver, onFinishedOne, localSaveCryptKey);
				});
			}
		}

		// MultipleAction runs the whole list, maps overall success to onFinished(true) and failure
		// to onFinished(false), and forwards progress to setProgress.
		MultipleAction mltAct = new MultipleAction();

		// 全てが終了したら終了通知
		mltAct.execute(execList, delegate () { if (onFinished != null) onFinished(true); }, delegate () { if (onFinished != null) onFinished(false); }, setProgress);
	}

	/// <summary>
	/// プル連続呼び出し用ラッパー オーバーロード版
	/// </summary>
	/// <param name="onFinished">終了時コールバック</param>
	/// <param name="setProgress">進捗通知</param>
	/// <param name="pullParams">プル対象</param>
	public void pull(System.Action onFinished, System.Action<float> setProgress, params PullParam[] pullParams)
	{
		// Wraps the bool overload for callers that only need a completion signal.
		this.pull((bool successed) =>
		{
			// On failure an ASSET_BUNDLE error is raised, but onFinished is still invoked
			// afterwards, so the caller continues either way.
			if (!successed)
			{
				// プルに失敗しているのでエラー通知
				ErrorManager.getInstance().error(ErrorManager.ERROR.ASSET_BUNDLE);
			}

			if (onFinished != null) onFinished();
		}, setProgress, pullParams);
	}

	/// <summary>
	/// 種別指定でドライバを返す
	/// </summary>
	public AbstractDriver getDriver(TYPE type)
	{
		// The assert rejects casted integers that are not enum members before they are used as an
		// array index.
		Sys.assert(System.Enum.IsDefined(typeof(TYPE), type), "undefined type. " + type);
		return this._drivers[(int)type];
	}

    /// <summary>
    /// セーブ
    /// </summary>
    public void save(System.Action onFinished)
    {
        // Only these four types are written here; BATTLE has its own saveBattle, and master, UUID,
        // AUTH, SYSTEM, BANNER and GACHA are not pushed by save.
        this.push(
            onFinished,
            TYPE.PLAYER,
            TYPE.DUNGEON,
            TYPE.RANKING,
            TYPE.NEWS);
    }

	/// <summary>
	/// バトルのセーブ
	/// </summary>
	public void saveBattle(System.Action onFinished = null) { this.push(onFinished, TYPE.BATTLE); }

	/// <summary>
	/// UUIDプル
	/// </summary>
	public void pullUuid(System.Action onFinished)
	{
		// The UUID file uses uuidCryptKey, which is separate from the localSaveCryptKey used for
		// saveData.byte.
		LocalSaveDataManager mgr = LocalSaveDataManager.getInstance();
		string key = this.auth.get().uuidCryptKey;
		Sys.assert(!string.IsNullOrEmpty(key), "uuid crypt key is null or empty.");
		mgr.pull(
			uuidDataPath,
			this.uuid,
			delegate ()
			{
				// After loading, the manager's buffer for the UUID path is cleared, so the UUID
				// file is not held in memory once its data sits in the driver.
				mgr.clearBuf(uuidDataPath);
				if (onFinished != null) onFinished();
			},
			key);
	}

	/// <summary>
	/// UUIDポスト＆フラッシュ
	/// </summary>
    public void pushAndFlushUuid(System.Action onFinished)
	{
		LocalSaveDataManager mgr = LocalSaveDataManager.getInstance();
		string key = this.auth.get().uuidCryptKey;
		Sys.assert(!string.IsNullOrEmpty(key), "uuid crypt key is null or empty.");
		// The order is push into the buffer, then flush to disk with the key, then clear the
		// buffer; each step starts only from the previous step's callback.
		mgr.push(
			uuidDataPath,
			this.uuid,
			() =>
			{
				mgr.flush(
					uuidDataPath,
					() =>
					{
						mgr.clearBuf(uuidDataPath);
						if (onFinished != null) onFinished();
					},
					key);
			},
			key);
    }

    /// <summary>
    /// バックアップ排他的更新処理
    /// </summary>
    /// <param name="execBackup">バックアップ実行</param>
    public void requestServerBackup(System.Action execBackup)
    {
        // _isUpdated is set only by push, so this method does nothing but reset the flag unless a
        // save has happened since the last call.
        if (this._isUpdated)
        {
			LocalSaveDataManager mgr = LocalSaveDataManager.getInstance();
			// The hash is taken of the encrypted file on disk, so any change to the written bytes
			// counts as a change.
			string cryptInFile = mgr.getMd5Hash(saveDataPath);
			System.StringComparer comparer = System.StringComparer.OrdinalIgnoreCase;

			// セーブファイルの中身に変更があったので、バックアップ実行
            if (comparer.Compare(cryptInFile, this._checkSum) != 0)
            {
                // On the first call after startup _checkSum is still null, and a non-null hash
                // compares unequal to null, so that first updated check always runs the backup.
                if (execBackup != null) execBackup();
            }

            // The hash is stored even when it matched, so the next comparison is made against the
            // latest file state.
            this._checkSum = cryptInFile;
        }
        
        // The flag is cleared whether or not a backup ran. Two calls with no push in between run
        // the comparison at most once.
        this._isUpdated = false;
    }

    /// <summary>
    /// サーバのバックアップ (ローカルセーブデータ) をエクスポート
    /// </summary>
    public string exportServerBackup()
    {
        LocalSaveDataManager mgr = LocalSaveDataManager.getInstance();
        // Returns whatever LocalSaveDataManager produces for the save file path; no key is passed
        // here.
        return mgr.exportBackup(saveDataPath);
    }

    /// <summary>
    /// サーバーのバックアップをインポート
    /// </summary>
    public void importServerBackup(string backupData, System.Action onFinished)
    {
        LocalSaveDataManager mgr = LocalSaveDataManager.getInstance();
		// The import is decrypted and written with the same localSaveCryptKey that pull and push
		// use for saveData.byte.
		string localkey = this.auth.get().localSaveCryptKey;
		Sys.assert(!string.IsNullOrEmpty(localkey), "save crypt key is null or empty.");
		mgr.importBackup(saveDataPath, backupData, onFinished, localkey);
    }
	
	/// <summary>
	/// ドライバ初期化
	/// </summary>
	private void initDrivers()
	{
		// The guard makes repeat calls harmless; refresh relies on it by nulling the array first.
		if (this._drivers != null) return;

		// The array length equals the number of TYPE members, so each enum value, cast to int, is
		// a valid index.
		this._drivers = new AbstractDriver[EnumExtension.Length<TYPE>()];
		this._drivers[(int)TYPE.MASTER_CARD] = new MasterCardDriver();
		this._drivers[(int)TYPE.MASTER_ITEM] = new MasterItemDriver();
		this._drivers[(int)TYPE.MASTER_ENEMY_FLOOR_SKILL] = new MasterEnemyFloorSkillDriver();
		this._drivers[(int)TYPE.MASTER_ENEMY] = new MasterEnemyDriver();
		this._drivers[(int)TYPE.MASTER_LOST] = new MasterLostDriver();
		this._drivers[(int)TYPE.MASTER_DUNGEON_EVENT] = new MasterDungeonEventDriver();
		this._drivers[(int)TYPE.MASTER_DUNGEON] = new MasterDungeonDriver();
        this._drivers[(int)TYPE.MASTER_CONDITION] = new MasterConditionDriver();
        this._drivers[(int)TYPE.MASTER_CONDITION_SPEC] = new MasterConditionSpecDriver();
        this._drivers[(int)TYPE.MASTER_DUNGEON_REQUIRE] = new MasterDungeonRequireDriver();
        this._drivers[(int)TYPE.MASTER_DUNGEON_FLOOR_REQUIRE] = new MasterDungeonFloorRequireDriver();
		this._drivers[(int)TYPE.MASTER_LOCALE] = new MasterLocaleDriver();
		this._drivers[(int)TYPE.MASTER_SOUND] = new MasterSoundDriver();
		this._drivers[(int)TYPE.MASTER_AVATAR] = new MasterAvatarDriver();
		this._drivers[(int)TYPE.MASTER_RANKING] = new MasterRankingDriver();
		this._drivers[(int)TYPE.MASTER_PLAYER] = new MasterPlayerDriver();
		this._drivers[(int)TYPE.MASTER_TREASURE_BOX] = new MasterTreasureBoxDriver();
		this._drivers[(int)TYPE.MASTER_EX_RANKER] = new MasterExRankerDriver();
		this._drivers[(int)TYPE.MASTER_SHOP] = new MasterShopDriver();
		this._drivers[(int)TYPE.MASTER_MISSION] = new MasterMissionDriver();
		this._drivers[(int)TYPE.MASTER_HELP] = new MasterHelpDriver();
		this._drivers[(int)TYPE.MASTER_WORMD_MAP_CONTINENT] = new MasterWorldMapContinentDriver();
        this._drivers[(int)TYPE.MASTER_WORMD_MAP_FOG] = new MasterWorldMapFogDriver();
		this._drivers[(int)TYPE.MASTER_PRODUCT] = new MasterProductDriver();
		this._drivers[(int)TYPE.MASTER_DECK_RECOMMEND] = new MasterDeckRecommendDriver();
        this._drivers[(int)TYPE.MASTER_UI_CONTROLL] = new MasterUIControllDriver();
        this._drivers[(int)TYPE.MASTER_TUTORIAL_BASE] = new MasterTutorialBaseDriver();
        this._drivers[(int)TYPE.MASTER_TUTORIAL_MESSAGE] = new MasterTutorialMessageDriver();
        this._drivers[(int)TYPE.MASTER_TUTORIAL_REALPLAYER] = new MasterTutorialRealPlayerDriver();
        this._drivers[(int)TYPE.MASTER_TUTORIAL] = new MasterTutorialDriver();
		this._drivers[(int)TYPE.MASTER_STORY_MESSAGE] = new MasterStoryMessageDriver();
		this._drivers[(int)TYPE.MASTER_STORY] = new MasterStoryDriver();
        this._drivers[(int)TYPE.MASTER_QUESTION] = new MasterQuestionDriver();
		this._drivers[(int)TYPE.MASTER_CHECK_WORD] = new MasterCheckWordDriver();
		this._drivers[(int)TYPE.MASTER_MESSAGE] = new MasterMessageDriver();
        this._drivers[(int)TYPE.MASTER_STAFF] = new MasterStaffDriver();
		this._drivers[(int)TYPE.UUID] = new UuidDriver();
		this._drivers[(int)TYPE.AUTH] = new AuthDriver();
		this._drivers[(int)TYPE.PLAYER] = new PlayerDriver();
		this._drivers[(int)TYPE.DUNGEON] = new DungeonDriver();
		this._drivers[(int)TYPE.RANKING] = new RankingDriver();
		this._drivers[(int)TYPE.NEWS] = new NewsDriver();
		this._drivers[(int)TYPE.SYSTEM] = new SystemDriver();
		this._drivers[(int)TYPE.BATTLE] = new BattleDriver();
		this._drivers[(int)TYPE.BANNER] = new BannerDriver();
		this._drivers[(int)TYPE.GACHA] = new GachaDriver();
	}

	/// <summary>
	/// ドライバ一覧を取得
	/// </summary>
	private List<AbstractDriver> getDrivers(params TYPE[] types)
	{
		// The list keeps the order of the given types and keeps duplicates; a null argument yields
		// an empty list.
		List<AbstractDriver> drivers = new List<AbstractDriver>();

		if (types == null) return drivers;

		foreach (TYPE type in types)
		{
			int typeValue = (int)type;
			// Unlike getDriver, this checks only that the index is in range, not that it is a
			// defined enum member.
			Sys.assert(0 <= typeValue && typeValue < this._drivers.Length, "out of range typei. type : " + type);
			drivers.Add(this._drivers[typeValue]);
		}

		return drivers;
	}

	/// <summary>
	/// データ一覧を取得
	/// </summary>
	private List<AbstractData> getDatas(params TYPE[] types)
	{
		List<AbstractData> datas = new List<AbstractData>();

		List<AbstractDriver> drivers = this.getDrivers(types);

		foreach (AbstractDriver driver in drivers)
		{
			// Each driver contributes all of its data objects in its own order, so the result is
			// the concatenation across the requested types.
			datas.AddRange(driver.getDatas());
		}

		return datas;
	}

	private void push(
		System.Action onFinished,
		params TYPE[] types
	){
		// The key is read once up front and shared by every queued local push and by the final
		// flush, unlike pull, which reads it inside each action.
		string key = this.auth.get().localSaveCryptKey;
		Sys.assert(!string.IsNullOrEmpty(key), "save crypt key is null or empty.");
		
		// These actions take only a finish callback; push has no failure path.
		List<System.Action<System.Action>> execList = new List<System.Action<System.Action>>();
		foreach (TYPE type in types)
		{
			AbstractDriver driver = this.getDriver(type);
			EnumBit32<AbstractDriver.DRIVER_TYPE> driverType = driver.typeBits;
			
			// ローカルセーブ
			if (driverType.isUp(AbstractDriver.DRIVER_TYPE.LOCAL_SAVE))
			{
				Sys.assert(driver is ILocalSaveDriver, type + " driver is not implement ILocalSaveDriver.");
				// driver is declared inside the loop, so each lambda captures its own instance;
				// the cast happens when the action runs.
				execList.Add((System.Action onFinishedOne) => LocalSaveDataManager.getInstance().push(saveDataPath, (ILocalSaveDriver)driver, onFinishedOne, key));
			}

			// サーバセーブ
			if (driverType.isUp(AbstractDriver.DRIVER_TYPE.SERVER_SAVE))
			{
				Sys.assert(driver is IServerSaveDriver, type + " driver is not implement IServerSaveDriver.");
				execList.Add((System.Action onFinishedOne) => ServerSaveDataManager.getInstance().push((IServerSaveDriver)driver, onFinishedOne));
			}
		}

		// 実行後に最終フラッシュ
		MultipleAction mltAct = new MultipleAction();
		// No failure callback is passed; the single flush of saveDataPath starts only after every
		// queued push has finished.
		mltAct.execute(
			execList,
			() =>
			{
				// onFinished is handed to flush, so the caller is notified only after the file
				// write completes. _isUpdated is set right after flush is called, without waiting
				// for it to finish.
				LocalSaveDataManager.getInstance().flush(
					saveDataPath,
					onFinished,
					key);
				// フラグを更新
				this._isUpdated = true;
			});
	}
}
