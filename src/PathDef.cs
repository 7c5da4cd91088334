/*
 * Maps two enums of asset kinds to path strings held in read-only Hashtables, which the static
 * constructor fills once on first use of the class. TYPE keys give folder prefixes through
 * getPath. PACK_TYPE keys give a package name through getPackPath, a source folder through
 * getPackSrc and a slice count through getPackSliceCount. Rows that contain the "{0}" placeholder
 * are completed by string.Format with the caller's postfix or sub-path; rows without it ignore
 * that argument. Enum aliases share their target's value and so read the target's rows, and the
 * folder table must be assigned before the source rows that call getPath are built.
 */
using System.Collections;

/// <summary>
/// パス定義
/// </summary>
public static class PathDef
{

    /// <summary>
    /// Format placeholder appended to package-name and source rows whose final text depends on a
    /// caller value; for example "PackVoice_" + POSTFIX becomes "PackVoice_{0}", which getPackPath
    /// then formats with its postfix argument.
    /// </summary>
    private const string POSTFIX = "{0}";
    private const string SUB_PATH = "{0}";
    
    /// <summary>
    /// Folder prefix for each TYPE, stored as a boxed enum key and a string value; every value ends
    /// in a slash, and every named TYPE member, aliases included through their target's value,
    /// finds a row.
    /// </summary>
    private static readonly Hashtable PATHS;
    /// <summary>
    /// Package name for each PACK_TYPE except MAX; rows for kinds that vary per instance carry the
    /// "{0}" placeholder that getPackPath fills.
    /// </summary>
    private static readonly Hashtable PACK_PATHS;
    /// <summary>
    /// Source folder for each PACK_TYPE except MAX, keyed exactly like PACK_PATHS; placeholder rows
    /// put "{0}" either at the end or between two folder parts, and getPackSrc fills it.
    /// </summary>
    private static readonly Hashtable PACK_SRC;
    /// <summary>
    /// Slice count as a boxed int for a handful of package kinds; any kind absent from this table
    /// is counted as 1 by getPackSliceCount.
    /// </summary>
    private static readonly Hashtable PACK_SLICE_COUNTS;
  
    /// <summary>
    /// パス第一階層
    /// </summary>
    public enum TYPE
    {
        /// <summary>
        /// サウンド・BGM
        /// </summary>
        SOUND_BGM,
        /// <summary>
        /// マスターデータ
        /// </summary>
        MASTER_DATA,
        /// <summary>
        /// エフェクトキッカー
        /// </summary>
        EFFECT_KICKER,
        /// <summary>
        /// モデル・p型
        /// </summary>
        MODEL_CHARA_P,
        /// <summary>
        /// The costume kind and the six parts kinds below have folders under "Models/Chara/p/", and
        /// the costume folder is also the base on which the class texture and class material source
        /// rows are built.
        /// </summary>
        MODEL_CHARA_P_COSTUME,
        MODEL_CHARA_P_AVT_COMMON,
        MODEL_CHARA_P_AVT_FACE,
        MODEL_CHARA_P_AVT_EYE,
        MODEL_CHARA_P_AVT_HAIR,
        MODEL_CHARA_P_AVT_MOUTH,
        MODEL_CHARA_P_AVT_SHADOW,
        /// <summary>
        /// モデル・汎用型
        /// </summary>
        MODEL_CHARA_W,
        /// <summary>
        /// モデル・ダンジョン・ポイント
        /// </summary>
        MODEL_DUNGEON_POINTS,
        /// <summary>
        /// モデル・ダンジョン汎用
        /// </summary>
        MODEL_DUNGEON_COMMON,
        /// <summary>
        /// モデル・Base001
        /// </summary>
        MODEL_BASE001,
        /// <summary>
        /// モデル・3D UI
        /// </summary>
        MODEL_3DUI,
        /// <summary>
        /// モデル・ガチャ 背景
        /// </summary>
        MODEL_GACHA_BG,
        /// <summary>
        /// モデル・ガチャボックス
        /// </summary>
        MODEL_GACHA_BOX,
        /// <summary>
        /// アニメーション・戦闘用汎用アニメーション
        /// </summary>
        ANIM_BATTLE,
        /// <summary>
        /// Reads the same "Motions/Battle/" folder as ANIM_BATTLE, just as GACHA_CUT shares
        /// ANIM_GACHA's folder; two kinds may share a value string, since only the keys must be
        /// unique.
        /// </summary>
        BATTLE_CUT,
        ANIM_FIELD_PLAYER,
        ANIM_FIELD_EX_RANKER,
        ANIM_BATTLE_SUPPORT,

        ANIM_GACHA,
        GACHA_CUT,

        /// <summary>
        /// 敵データ・ダンジョン用
        /// </summary>
        ENEMY_DATA_DUNGEON,
        /// <summary>
        /// 敵データ・バトル用
        /// </summary>
        ENEMY_DATA_BATTLE,
        ELIMINATOR_DATA_DUNGEON,
        ELIMINATOR_DATA_BATTLE,
        EX_RANKER_MODEL_DATA,
        CARD_IMAGES,
        CHARAMAKE_ICON_IMAGES,
        WORLD_MAP_IMAGES,
        LOST_IMAGES,
        HELP_IMAGES,
        EX_RANKER_IMAGES,
        TUTORIAL_IMAGE,
        ITEM_IMAGE,
        EMBLEM_IMAGE,
        MEDAL_IMAGE,
        FORMATION_EMBLEM,
        BANNER_IMAGE,
        AVATAR_IMAGE,
        WORLD_MAP_DUNGEON_ICONS,
        // Names the callers use: kinds of their own (with table rows below), then other names of the kinds above.
        STORY_BG,
        EFFECT,
        STE_BATTLE_MODEL,
        RANKING_TEXTURE,
        FIELD_EFFECT,
        ICON,
        DUNGEON_ICON,
        /// <summary>
        /// An alias has the same underlying value and enum type as its target, so as a boxed
        /// Hashtable key it equals the target: getPath(TYPE.FACE) returns the face-parts folder. A
        /// row added for an alias beside its target would make Hashtable.Add throw.
        /// </summary>
        COMMON_PREFAB_BATTLE_SHADOW = MODEL_CHARA_P_AVT_SHADOW,
        ETC_PACK = MODEL_CHARA_P_AVT_SHADOW,
        RESOURCES_SHADOW = MODEL_CHARA_P_AVT_SHADOW,
        EVENT_POINT = MODEL_DUNGEON_POINTS,
        Objects = MODEL_DUNGEON_POINTS,
        PREFAB = MODEL_DUNGEON_COMMON,
        ENVIRONMENTS = MODEL_DUNGEON_COMMON,
        ITEM_TEXTURE = ITEM_IMAGE,
        LOST_TEXTURE = LOST_IMAGES,
        PRIVATE = LOST_IMAGES,
        BANNER = BANNER_IMAGE,
        COMMON_MEDIA_BANNER = BANNER_IMAGE,
        RESOURCE_BATTLE_ACTION = BATTLE_CUT,
        BATTLE = ENEMY_DATA_BATTLE,
        BATTLE_CUT_ENEMY = ENEMY_DATA_BATTLE,
        FIELD_ENEMY = ENEMY_DATA_DUNGEON,
        DUNGEON_ELIMINATE = ELIMINATOR_DATA_DUNGEON,
        TxDISPLAY_CLASS_EMBLEM = FORMATION_EMBLEM,
        RANKING_MEDAL = MEDAL_IMAGE,
        /// <summary>
        /// MODEL, TEXTURE and WEAPON all resolve to the common parts kind and therefore to
        /// "Models/Chara/p/Parts/Common/".
        /// </summary>
        MODEL = MODEL_CHARA_P_AVT_COMMON,
        TEXTURE = MODEL_CHARA_P_AVT_COMMON,
        WEAPON = MODEL_CHARA_P_AVT_COMMON,
        FACE = MODEL_CHARA_P_AVT_FACE,
        HAIR = MODEL_CHARA_P_AVT_HAIR,
        EYE = MODEL_CHARA_P_AVT_EYE,
        MOUTH = MODEL_CHARA_P_AVT_MOUTH,
        ANIME_CONTROLLER = ANIM_FIELD_PLAYER,
        ITEM_CHANGE = AVATAR_IMAGE,
        RESOURCES_EX_RANKER_MODEL = EX_RANKER_MODEL_DATA,
        GACHA_FIELD = MODEL_GACHA_BG,
        GACHA_BOX = MODEL_GACHA_BOX,
        GachaCut = GACHA_CUT,
        CLASS_THUMBNAIL = CHARAMAKE_ICON_IMAGES,
        IMAGE_COMMON_01 = CHARAMAKE_ICON_IMAGES,
        DOWNLOADING_TUTORIAL = TUTORIAL_IMAGE,
        PREVIEW = WORLD_MAP_IMAGES,
        CARD_IMAGE = CARD_IMAGES,
        CHARACTER_EXRANKER_ANIM = ANIM_FIELD_EX_RANKER,
        EX_RANKER = ANIM_FIELD_EX_RANKER,
        Common_Parts = MODEL_BASE001,
        WORLD_MAP = WORLD_MAP_IMAGES,
        IMAGE_WORLD_MAP_DUNGEON_ICON_UNIQUE = WORLD_MAP_IMAGES,
        /// <summary>
        /// A kind added after this line without an explicit value would take the previous value
        /// plus one, here WORLD_MAP_DUNGEON_ICONS 43 + 1 = 44, which is STORY_BG, so the new row's
        /// Add would throw on the duplicate key.
        /// </summary>
        PREFAB_WORLD_MAP_DUNGEON_ICON_UNIQUE = WORLD_MAP_DUNGEON_ICONS,
    }

    /// <summary>
    /// パッケージのパス種類
    /// </summary>
    public enum PACK_TYPE
    {
        /// <summary>
        /// COMMON_1ST is 0 and each kind after it takes the next value, ending at 80 for
        /// UI_MISSION; every one of these 81 kinds has a row in both PACK_PATHS and PACK_SRC.
        /// </summary>
        COMMON_1ST,
        COMMON_2ND,
        COMMON_3RD,
        UI_COMMON_REFS_1ST,
        UI_COMMON_REFS_2ND,
        UI_COMMON_PREFABS,
        BOOT_REFS,
        UI_BOOT_TITLE_PREFABS,
        UI_BOOT_FIRST_LOAD_PREFABS,
        UI_AVATAR_PREFABS,
        UI_BINDER_PREFABS,
        UI_CHARA_MAKE_REFS,
        UI_CHARA_MAKE_PREFABS,
        UI_COCKPIT_REFS,
        UI_COCKPIT_PREFABS,
        UI_DECK_EDIT_PREFABS,
        UI_LOST_ARCHIVE_REFS,
        UI_LOST_ARCHIVE_PREFABS,
        UI_RANKERS_BASE_REFS,
        UI_RANKERS_BASE_PREFABS,
        UI_RANKING_BOARD_REFS,
        UI_RANKING_BOARD_PREFABS,
        UI_WORLD_MAP_REFS,
        UI_WORLD_MAP_PREFABS,
        UI_STAFF_ROLL_PREFABS,
        UI_GACHA_PREFABS,
        MODEL_CHARA_P_COMMON,
        MODEL_CHARA_P_CLASS_TEX,
        MODEL_CHARA_P_CLASS_MAT,
        DUN_POINT_MATERIALS,
        DUN_ADD2D_TEXTURES,
        DUN_ADD2D_BACK_GROUND,
        DUN_ADD2D_PREFABS,
        DUN_ADD3D_TEXTURES,
        DUN_ADD3D_PREFABS,
        ANIM_BATTLE_PLAYER,
        ANIM_BATTLE_ENE_ELI_REFS,
        ANIM_BATTLE_ENEMY,
        ANIM_BATTLE_ELIMINATOR,
        ANIM_GACHA,
        EFF_CAMERA,
        EFF_FIELD_COMMON_REFS,
        EFF_FIELD_COMMON_PREFABS,
        EFF_BATTLE_COMMON_PREFABS,
        EFF_RANKERS_BASE,
        EFF_EX_RANKER,
        EFF_ENEMY,
        EFF_ELIMINATOR,
        EFF_GACHA,
        EFF_KICKER_COMMON,
        EFF_KICKER_HIT_EFFECT,
        EFF_KICKER_PLAYER,
        EFF_KICKER_OTHER,
        EFF_KICKER_EX_RANKER,
        EFF_KICKER_ENEMY,
        EFF_KICKER_ELIMINATOR,
        EFF_KICKER_GACHA,
        SE_COMMON,
        SE_DUNGEON_COMMON,
        SE_DUNGEON_ENEMY,
        SE_BATTLE_COMMON,
        SE_BATTLE_ENEMY,
        VOICE,
        // Names the callers use: kinds of their own (with table rows below), then other names of the kinds above.
        SHADER,
        SE_DUNGEON_ELIMINATE_UNIQUE,
        BGM_CHARA_DUNGEON,
        DUNGEON_ITEM_MAIN,
        UI_SELECT_SERVER,
        UI_TITLE_ANDROID,
        UI_MY_PAGE,
        UI_OGRE,
        UI_GIFT,
        UI_HELP,
        UI_STATUS,
        UI_SETTING,
        UI_CARD_LIST,
        UI_DECK_EDIT_ASSIST_SELECT,
        UI_SHOP,
        UI_INFO_UPDATE,
        UI_ADVERTISEMENT,
        UI_MISSION,
        /// <summary>
        /// MAX equals 81, the number of kinds before it, and has no row in any table. getPackPath
        /// and getPackSrc would read null for it and string.Format would throw
        /// ArgumentNullException, while getPackSliceCount would return 1.
        /// </summary>
        MAX,
        /// <summary>
        /// Many aliases resolve to one kind: OUTGAME, CMN, STAGE and every other name set to
        /// EFF_FIELD_COMMON_PREFABS (42) read "PackEffFieldCommonPrefabs",
        /// "PackedEffects/Prefabs/FieldCommon/" and a slice count of 4.
        /// </summary>
        OUTGAME = EFF_FIELD_COMMON_PREFABS,
        CMN = EFF_FIELD_COMMON_PREFABS,
        FXM_REQ = EFF_FIELD_COMMON_PREFABS,
        IN_GAME = EFF_FIELD_COMMON_PREFABS,
        EFFECT = EFF_FIELD_COMMON_PREFABS,
        AUTO = EFF_FIELD_COMMON_PREFABS,
        TARGET_SHOT = EFF_FIELD_COMMON_PREFABS,
        EFFECT_COMMON = EFF_FIELD_COMMON_PREFABS,
        DUNGEON = EFF_FIELD_COMMON_PREFABS,
        UNIT = EFF_FIELD_COMMON_PREFABS,
        BG = EFF_FIELD_COMMON_PREFABS,
        EFFECT_DUNGEON = EFF_FIELD_COMMON_PREFABS,
        Generated = EFF_FIELD_COMMON_PREFABS,
        EFFECT_BOSS_EXPLOSION = EFF_FIELD_COMMON_PREFABS,
        EFFECT_3D_WORLD_UI = EFF_FIELD_COMMON_PREFABS,
        STAGE = EFF_FIELD_COMMON_PREFABS,
        FIELD_ENEMY_EFF = EFF_FIELD_COMMON_PREFABS,
        PACK_EFFECT_DUNGEON = EFF_FIELD_COMMON_PREFABS,
        PACK_EFFECT_COMMON = EFF_FIELD_COMMON_PREFABS,
        EFFECT_F_KYOUTOU = EFF_FIELD_COMMON_PREFABS,
        EFF = EFF_FIELD_COMMON_PREFABS,
        EN_DUNGEON_EFFECT = EFF_FIELD_COMMON_PREFABS,
        PUBLIC_VIEWINGBT = EFF_FIELD_COMMON_PREFABS,
        NORMAL = EFF_CAMERA,
        GET_AVATAR = EFF_GACHA,
        RankersBase_RES_EFFECT = EFF_RANKERS_BASE,
        BATTLE = EFF_BATTLE_COMMON_PREFABS,
        DG_BATTLE = EFF_BATTLE_COMMON_PREFABS,
        UI_BATTLE = EFF_BATTLE_COMMON_PREFABS,
        EF_BATTLE = EFF_BATTLE_COMMON_PREFABS,
        GENERAL = UI_COMMON_PREFABS,
        PRELOAD = UI_COMMON_PREFABS,
        UI = UI_COMMON_PREFABS,
        SCENE = UI_COMMON_PREFABS,
        MASTER = UI_COMMON_PREFABS,
        PLAYER = UI_COMMON_PREFABS,
        ROOMSCENE = UI_COMMON_PREFABS,
        DEFAULT = UI_COMMON_PREFABS,
        COMMON = UI_COMMON_PREFABS,
        APP_COMMON = UI_COMMON_PREFABS,
        APP_SYSTEM = UI_COMMON_PREFABS,
        MENU_UI_SIDE = UI_COMMON_PREFABS,
        UI_COMMON = UI_COMMON_PREFABS,
        CORE = UI_COMMON_REFS_1ST,
        UI_COMMON_FONT = UI_COMMON_REFS_1ST,
        LOGO = UI_COMMON_REFS_2ND,
        UI_COMMON_EFFECT = UI_COMMON_REFS_2ND,
        COMMON_SCREEN = UI_COMMON_REFS_2ND,
        FONT = BOOT_REFS,
        ABSOLUTE = UI_BOOT_TITLE_PREFABS,
        PFB_UI = UI_BOOT_TITLE_PREFABS,
        FIRST_LOAD = UI_BOOT_FIRST_LOAD_PREFABS,
        MASTER_UI = UI_BOOT_FIRST_LOAD_PREFABS,
        MENU = UI_AVATAR_PREFABS,
        SCENE_AVATARLEADERSKILLLIST = UI_AVATAR_PREFABS,
        AVATAR = UI_AVATAR_PREFABS,
        BINDER = UI_BINDER_PREFABS,
        CHARAMAKE_ENVIRONMENT = UI_CHARA_MAKE_REFS,
        CHARAMAKE = UI_CHARA_MAKE_PREFABS,
        GAME_MAIN_ENVIRONMENT = UI_COCKPIT_REFS,
        GAME_MAIN = UI_COCKPIT_PREFABS,
        COCKPIT = UI_COCKPIT_PREFABS,
        GAME_MAIN_COCKPIT = UI_COCKPIT_PREFABS,
        PLACE_ICON = UI_COCKPIT_PREFABS,
        SCENE_COCKPIT = UI_COCKPIT_PREFABS,
        UI_DUNGEON = UI_COCKPIT_PREFABS,
        DECK_EDIT = UI_DECK_EDIT_PREFABS,
        SCENE_DECK = UI_DECK_EDIT_PREFABS,
        UI_DECK_EDIT = UI_DECK_EDIT_PREFABS,
        LOST_ARCHIVE_ENVIRONMENT = UI_LOST_ARCHIVE_REFS,
        LOST_ARCHIVE = UI_LOST_ARCHIVE_PREFABS,
        SCENE_LOST = UI_LOST_ARCHIVE_PREFABS,
        RANKERS_UNION_ENVIRONMENT = UI_RANKERS_BASE_REFS,
        RANKERS_UNION = UI_RANKERS_BASE_PREFABS,
        SCENE_UNION_WARS = UI_RANKERS_BASE_PREFABS,
        RANKING_BOARD_ENVIRONMENT = UI_RANKING_BOARD_REFS,
        RANKING_BOARD = UI_RANKING_BOARD_PREFABS,
        SCENE_RANKINGBOARD = UI_RANKING_BOARD_PREFABS,
        Rankings = UI_RANKING_BOARD_PREFABS,
        UI_RANKING = UI_RANKING_BOARD_PREFABS,
        STAFF_ROLL = UI_STAFF_ROLL_PREFABS,
        WORLD_MAP_ENVIRONMENT = UI_WORLD_MAP_REFS,
        WORLD_MAP = UI_WORLD_MAP_PREFABS,
        SCENE_WORLDMAP = UI_WORLD_MAP_PREFABS,
        WORLD_MAP_COMMON = UI_WORLD_MAP_PREFABS,
        GACHA = UI_GACHA_PREFABS,
        MOTION = ANIM_BATTLE_PLAYER,
        BATTLE_CLASS_MOTION = ANIM_BATTLE_PLAYER,
        ANIM_CHARA_PLAYER = ANIM_BATTLE_PLAYER,
        MOTION_ENEMY = ANIM_BATTLE_ENEMY,
        FIELD_ENEMY_BATTLE = ANIM_BATTLE_ENEMY,
        /// <summary>
        /// ANIM_CHARA_ENEMY resolves to the shared refs kind with the fixed row
        /// "Motions/Battle/r_battle/", whereas MOTION_ENEMY resolves to the per-enemy kind, whose
        /// rows need a postfix and a sub-path.
        /// </summary>
        ANIM_CHARA_ENEMY = ANIM_BATTLE_ENE_ELI_REFS,
        COMMON_MATERIAL = MODEL_CHARA_P_COMMON,
        /// <summary>
        /// This TEXTURE is a PACK_TYPE and is never equal as a key to TYPE.TEXTURE, because boxed
        /// enums of different types do not match. It resolves to the class texture kind, so
        /// getPackPath(TEXTURE) without a postfix gives "PackModelCharaPClassTex_".
        /// </summary>
        TEXTURE = MODEL_CHARA_P_CLASS_TEX,
        MATERIAL = MODEL_CHARA_P_CLASS_MAT,
        VANILLA_2D = DUN_ADD2D_BACK_GROUND,
        ADDITIVE_2D_SD = DUN_ADD2D_BACK_GROUND,
        SCENE_IN_DUNGEON_2D_ADDITIVE = DUN_ADD2D_PREFABS,
        DUNGEON_ADDITIVE_EFFECT_2D = DUN_ADD2D_PREFABS,
        ADDITIVE_2D_HD = DUN_ADD2D_PREFABS,
        DUNGEON_ADDITIVE_EFFECT_3D = DUN_ADD3D_PREFABS,
        SE_DUNGEON_ELIMINATE = SE_DUNGEON_ENEMY,
        FIELD_ENEMY_SE = SE_DUNGEON_ENEMY,
        /// <summary>
        /// FIELD_ENEMY_VOICE reads the VOICE rows, so it takes a postfix and a sub-path and has a
        /// slice count of 4.
        /// </summary>
        FIELD_ENEMY_VOICE = VOICE,
        SOUND_SCENE_GAMEMAIN = SE_DUNGEON_COMMON,
        SE_INGAME_DUNGEON = SE_DUNGEON_COMMON,
        SE_INGAME_BATTLE = SE_BATTLE_COMMON,
        _BATTLE = SHADER,
        /// <summary>
        /// As with TYPE, a member added after this one without a value would be SHADER 63 + 1 = 64,
        /// which is the value of SE_DUNGEON_ELIMINATE_UNIQUE.
        /// </summary>
        RESOURCES = SHADER,
    }
    /// <summary>
    /// 静的コンストラクタ
    /// </summary>
    static PathDef()
    {
        // Hashtable.Add throws ArgumentException for a key already present, and an exception in
        // this constructor surfaces as TypeInitializationException on the first use of PathDef.
        // Every row must therefore use a distinct underlying value, and no alias may get a row
        // beside its target.
        Hashtable pathDef = new Hashtable();
        pathDef.Add(TYPE.SOUND_BGM, "Sounds/BGM/");
        pathDef.Add(TYPE.MASTER_DATA, "Master/");
        pathDef.Add(TYPE.EFFECT_KICKER, "EffectkickersByPath/");
        pathDef.Add(TYPE.MODEL_CHARA_P, "Models/Chara/p/");
        pathDef.Add(TYPE.MODEL_CHARA_P_COSTUME, "Models/Chara/p/Costume/");
        pathDef.Add(TYPE.MODEL_CHARA_P_AVT_COMMON, "Models/Chara/p/Parts/Common/");
        pathDef.Add(TYPE.MODEL_CHARA_P_AVT_FACE, "Models/Chara/p/Parts/Face/");
        pathDef.Add(TYPE.MODEL_CHARA_P_AVT_EYE, "Models/Chara/p/Parts/EyeTex/");
        pathDef.Add(TYPE.MODEL_CHARA_P_AVT_HAIR, "Models/Chara/p/Parts/Hair/");
        pathDef.Add(TYPE.MODEL_CHARA_P_AVT_MOUTH, "Models/Chara/p/Parts/MouthTex/");
        pathDef.Add(TYPE.MODEL_CHARA_P_AVT_SHADOW, "Models/Chara/p/Parts/Shadow/");
        pathDef.Add(TYPE.MODEL_CHARA_W, "Models/Chara/w/Prefabs/");
        pathDef.Add(TYPE.MODEL_DUNGEON_POINTS, "Models/Dungeon/Points/");
        pathDef.Add(TYPE.MODEL_DUNGEON_COMMON, "Models/Dungeon/Common/Prefabs/");
        pathDef.Add(TYPE.MODEL_BASE001, "Models/Base/Base_001/prefab/");
        pathDef.Add(TYPE.MODEL_3DUI, "Models/3DUI/Prefab/");
        pathDef.Add(TYPE.MODEL_GACHA_BG, "Models/Gacha/Bg/Prefabs/");
        pathDef.Add(TYPE.MODEL_GACHA_BOX, "Models/Gacha/Box/Prefabs/");
        pathDef.Add(TYPE.ANIM_FIELD_PLAYER, "Motions/Field/p_field/");
        pathDef.Add(TYPE.ANIM_FIELD_EX_RANKER, "Motions/Field/ex_field/");
        pathDef.Add(TYPE.ANIM_BATTLE_SUPPORT, "Motions/Battle/s_battle/");
        pathDef.Add(TYPE.ANIM_BATTLE, "Motions/Battle/");
        pathDef.Add(TYPE.BATTLE_CUT, "Motions/Battle/");
        pathDef.Add(TYPE.ANIM_GACHA, "Motions/Gacha/");
        pathDef.Add(TYPE.GACHA_CUT, "Motions/Gacha/");
        pathDef.Add(TYPE.ENEMY_DATA_DUNGEON, "Datas/Enemies/Dungeon/");
        pathDef.Add(TYPE.ENEMY_DATA_BATTLE, "Datas/Enemies/Battle/");
        pathDef.Add(TYPE.ELIMINATOR_DATA_DUNGEON, "Datas/Eliminators/Dungeon/");
        pathDef.Add(TYPE.ELIMINATOR_DATA_BATTLE, "Datas/Eliminators/Battle/");
        pathDef.Add(TYPE.EX_RANKER_MODEL_DATA, "Datas/ExRankers/");
        pathDef.Add(TYPE.CARD_IMAGES, "Images/Cards/");
        pathDef.Add(TYPE.CHARAMAKE_ICON_IMAGES, "Images/CharaMake/Icons/");
        pathDef.Add(TYPE.WORLD_MAP_IMAGES, "Images/WorldMap/");
        pathDef.Add(TYPE.LOST_IMAGES, "Images/Losts/");
        pathDef.Add(TYPE.HELP_IMAGES, "Images/Help/");
        pathDef.Add(TYPE.EX_RANKER_IMAGES, "Images/ExRankers/");
        pathDef.Add(TYPE.TUTORIAL_IMAGE, "Images/Tutorial/");
        pathDef.Add(TYPE.ITEM_IMAGE, "Images/Item/");
        pathDef.Add(TYPE.EMBLEM_IMAGE, "Images/Emblem/");
        pathDef.Add(TYPE.MEDAL_IMAGE, "Images/Medal/");
        pathDef.Add(TYPE.FORMATION_EMBLEM, "Images/FormationEmblem/");
        pathDef.Add(TYPE.BANNER_IMAGE, "Images/Banner/");
        pathDef.Add(TYPE.AVATAR_IMAGE, "Images/Avatar/");
        pathDef.Add(TYPE.WORLD_MAP_DUNGEON_ICONS, "UIs/Scenes/WorldMap/IconPrefs/");
        pathDef.Add(TYPE.STORY_BG, "Images/StoryBg/");
        pathDef.Add(TYPE.EFFECT, "Effects/Prefabs/");
        pathDef.Add(TYPE.STE_BATTLE_MODEL, "Models/SteBattle/Prefabs/");
        pathDef.Add(TYPE.RANKING_TEXTURE, "Images/Ranking/");
        pathDef.Add(TYPE.FIELD_EFFECT, "Effects/Prefabs/Field/");
        pathDef.Add(TYPE.ICON, "Images/Icon/");
        pathDef.Add(TYPE.DUNGEON_ICON, "Images/DungeonIcon/");

        // PATHS is assigned here, before the package tables are built, because three source rows
        // below call getPath, which reads PATHS; if this assignment came after them, getPath would
        // index a null table and throw NullReferenceException.
        PATHS = pathDef;

        // Package names: kinds that vary per instance end in "_" + POSTFIX, while shared kinds are
        // fixed strings returned unchanged.
        Hashtable packPathDef = new Hashtable();
        packPathDef.Add(PACK_TYPE.COMMON_1ST, "PackCommon1st");
        packPathDef.Add(PACK_TYPE.COMMON_2ND, "PackCommon2nd");
        packPathDef.Add(PACK_TYPE.COMMON_3RD, "PackCommon3rd");
        packPathDef.Add(PACK_TYPE.UI_COMMON_REFS_1ST, "PackUICommonRefs1st");
        packPathDef.Add(PACK_TYPE.UI_COMMON_REFS_2ND, "PackUICommonRefs2nd");
        packPathDef.Add(PACK_TYPE.UI_COMMON_PREFABS, "PackUICommonPrefabs");
        packPathDef.Add(PACK_TYPE.BOOT_REFS, "PackBootRefs");
        packPathDef.Add(PACK_TYPE.UI_BOOT_TITLE_PREFABS, "PackUIBootTitle");
        packPathDef.Add(PACK_TYPE.UI_BOOT_FIRST_LOAD_PREFABS, "PackUIBootFirstLoad");
        packPathDef.Add(PACK_TYPE.UI_AVATAR_PREFABS, "PackUIAvatarPrefabs");
        packPathDef.Add(PACK_TYPE.UI_BINDER_PREFABS, "PackUIBinderPrefabs");
        packPathDef.Add(PACK_TYPE.UI_CHARA_MAKE_REFS, "PackUICharaMakeRefs");
        packPathDef.Add(PACK_TYPE.UI_CHARA_MAKE_PREFABS, "PackUICharaMakePrefabs");
        packPathDef.Add(PACK_TYPE.UI_COCKPIT_REFS, "PackUICockpitRefs");
        packPathDef.Add(PACK_TYPE.UI_COCKPIT_PREFABS, "PackUICockpitPrefabs");
        packPathDef.Add(PACK_TYPE.UI_DECK_EDIT_PREFABS, "PackUIDeckEditPrefabs");
        packPathDef.Add(PACK_TYPE.UI_LOST_ARCHIVE_REFS, "PackUILostArchiveRefs");
        packPathDef.Add(PACK_TYPE.UI_LOST_ARCHIVE_PREFABS, "PackUILostArchivePrefabs");
        packPathDef.Add(PACK_TYPE.UI_RANKERS_BASE_REFS, "PackUIRankersBaseRefs");
        packPathDef.Add(PACK_TYPE.UI_RANKERS_BASE_PREFABS, "PackUIRankersBasePrefabs");
        packPathDef.Add(PACK_TYPE.UI_RANKING_BOARD_REFS, "PackUIRankingBoardRefs");
        packPathDef.Add(PACK_TYPE.UI_RANKING_BOARD_PREFABS, "PackUIRankingBoardPrefabs");
        packPathDef.Add(PACK_TYPE.UI_WORLD_MAP_REFS, "PackUIWorldMapRefs");
        packPathDef.Add(PACK_TYPE.UI_WORLD_MAP_PREFABS, "PackUIWorldMapPrefabs");
        packPathDef.Add(PACK_TYPE.UI_STAFF_ROLL_PREFABS, "PackUIStaffRollPrefabs");
        packPathDef.Add(PACK_TYPE.UI_GACHA_PREFABS, "PackUIGachaPrefabs");
        packPathDef.Add(PACK_TYPE.MODEL_CHARA_P_COMMON, "PackModelCharaPCommon");
        // Produces "PackModelCharaPClassTex_{0}"; getPackPath(MODEL_CHARA_P_CLASS_TEX, "X") then
        // returns "PackModelCharaPClassTex_X".
        packPathDef.Add(PACK_TYPE.MODEL_CHARA_P_CLASS_TEX, "PackModelCharaPClassTex_" + POSTFIX);
        packPathDef.Add(PACK_TYPE.MODEL_CHARA_P_CLASS_MAT, "PackModelCharaPClassMat_" + POSTFIX);
        packPathDef.Add(PACK_TYPE.DUN_POINT_MATERIALS, "PackDunPointsMaterials_" + POSTFIX);
        packPathDef.Add(PACK_TYPE.DUN_ADD2D_TEXTURES, "PackDunAdd2dTextures");
        packPathDef.Add(PACK_TYPE.DUN_ADD2D_BACK_GROUND, "PackDunAdd2dBG_" + POSTFIX);
        packPathDef.Add(PACK_TYPE.DUN_ADD2D_PREFABS, "PackDunAdd2dPrefabs_" + POSTFIX);
        packPathDef.Add(PACK_TYPE.DUN_ADD3D_TEXTURES, "PackDunAdd3dTextures");
        packPathDef.Add(PACK_TYPE.DUN_ADD3D_PREFABS, "PackDunAdd3dPrefabs_" + POSTFIX);
        packPathDef.Add(PACK_TYPE.ANIM_BATTLE_PLAYER, "PackAnimBtlPlayer_" + POSTFIX);
        packPathDef.Add(PACK_TYPE.ANIM_BATTLE_ENE_ELI_REFS, "PackAnimBtlEneEliRefs");
        packPathDef.Add(PACK_TYPE.ANIM_BATTLE_ENEMY, "PackAnimBtlEnemy_" + POSTFIX);
        packPathDef.Add(PACK_TYPE.ANIM_BATTLE_ELIMINATOR, "PackAnimBtlEliminator_" + POSTFIX);
        packPathDef.Add(PACK_TYPE.ANIM_GACHA, "PackAnimGacha");
        packPathDef.Add(PACK_TYPE.EFF_CAMERA, "PackEffCamera");
        packPathDef.Add(PACK_TYPE.EFF_FIELD_COMMON_REFS, "PackEffFieldCommonRefs");
        packPathDef.Add(PACK_TYPE.EFF_FIELD_COMMON_PREFABS, "PackEffFieldCommonPrefabs");
        packPathDef.Add(PACK_TYPE.EFF_BATTLE_COMMON_PREFABS, "PackEffBattleCommonPrefabs");
        packPathDef.Add(PACK_TYPE.EFF_RANKERS_BASE, "PackEffRankersBase");
        packPathDef.Add(PACK_TYPE.EFF_EX_RANKER, "PackEffExRanker");
        packPathDef.Add(PACK_TYPE.EFF_ENEMY, "PackEffEnemy_" + POSTFIX);
        packPathDef.Add(PACK_TYPE.EFF_ELIMINATOR, "PackEffEliminator_" + POSTFIX);
        packPathDef.Add(PACK_TYPE.EFF_GACHA, "PackEffGacha");
        packPathDef.Add(PACK_TYPE.EFF_KICKER_COMMON, "PackEffKickerCommon");
        packPathDef.Add(PACK_TYPE.EFF_KICKER_HIT_EFFECT, "PackEffKickerHitEff");
        packPathDef.Add(PACK_TYPE.EFF_KICKER_PLAYER, "PackEffKickerPlayer");
        packPathDef.Add(PACK_TYPE.EFF_KICKER_OTHER, "PackEffKickerOther");
        packPathDef.Add(PACK_TYPE.EFF_KICKER_EX_RANKER, "PackEffKickerExRanker");
        packPathDef.Add(PACK_TYPE.EFF_KICKER_ENEMY, "PackEffKickerEnemy_" + POSTFIX);
        packPathDef.Add(PACK_TYPE.EFF_KICKER_ELIMINATOR, "PackEffKickerEliminator_" + POSTFIX);
        packPathDef.Add(PACK_TYPE.EFF_KICKER_GACHA, "PackEffKickerGacha");
        packPathDef.Add(PACK_TYPE.SE_COMMON, "PackSECommon");
        packPathDef.Add(PACK_TYPE.SE_DUNGEON_COMMON, "PackSEDungeonCommon");
        packPathDef.Add(PACK_TYPE.SE_BATTLE_COMMON, "PackSEBattleCommon");
        packPathDef.Add(PACK_TYPE.SE_DUNGEON_ENEMY, "PackSEDungeonEnemy_" + POSTFIX);
        packPathDef.Add(PACK_TYPE.SE_BATTLE_ENEMY, "PackSEBattleEnemy_" + POSTFIX);
        packPathDef.Add(PACK_TYPE.VOICE, "PackVoice_" + POSTFIX);
        packPathDef.Add(PACK_TYPE.SHADER, "PackShader");
        packPathDef.Add(PACK_TYPE.SE_DUNGEON_ELIMINATE_UNIQUE, "PackSEDungeonEliminateUnique_" + POSTFIX);
        packPathDef.Add(PACK_TYPE.BGM_CHARA_DUNGEON, "PackBGMCharaDungeon");
        packPathDef.Add(PACK_TYPE.DUNGEON_ITEM_MAIN, "PackDungeonItemMain");
        packPathDef.Add(PACK_TYPE.UI_SELECT_SERVER, "PackUISelectServerPrefabs");
        packPathDef.Add(PACK_TYPE.UI_TITLE_ANDROID, "PackUITitleAndroidPrefabs");
        packPathDef.Add(PACK_TYPE.UI_MY_PAGE, "PackUIMyPagePrefabs");
        packPathDef.Add(PACK_TYPE.UI_OGRE, "PackUIOgrePrefabs");
        packPathDef.Add(PACK_TYPE.UI_GIFT, "PackUIGiftPrefabs");
        packPathDef.Add(PACK_TYPE.UI_HELP, "PackUIHelpPrefabs");
        packPathDef.Add(PACK_TYPE.UI_STATUS, "PackUIStatusPrefabs");
        packPathDef.Add(PACK_TYPE.UI_SETTING, "PackUISettingPrefabs");
        packPathDef.Add(PACK_TYPE.UI_CARD_LIST, "PackUICardListPrefabs");
        packPathDef.Add(PACK_TYPE.UI_DECK_EDIT_ASSIST_SELECT, "PackUIDeckEditAssistSelectPrefabs");
        packPathDef.Add(PACK_TYPE.UI_SHOP, "PackUIShopPrefabs");
        packPathDef.Add(PACK_TYPE.UI_INFO_UPDATE, "PackUIInfoUpdatePrefabs");
        packPathDef.Add(PACK_TYPE.UI_ADVERTISEMENT, "PackUIAdvertisementPrefabs");
        packPathDef.Add(PACK_TYPE.UI_MISSION, "PackUIMissionPrefabs");
        PACK_PATHS = packPathDef;

        // Keys mirror PACK_PATHS row for row, so a kind given a name in one table needs a source
        // row in the other, or the matching getter would format a null string and throw.
        Hashtable packSrcDef = new Hashtable();
        packSrcDef.Add(PACK_TYPE.COMMON_1ST, "InAppCom1st/");
        packSrcDef.Add(PACK_TYPE.COMMON_2ND, "InAppCom2nd/");
        packSrcDef.Add(PACK_TYPE.COMMON_3RD, "InAppCom3rd/");
        packSrcDef.Add(PACK_TYPE.UI_COMMON_REFS_1ST, "UIs/Common/Refs1st/");
        packSrcDef.Add(PACK_TYPE.UI_COMMON_REFS_2ND, "UIs/Common/Refs2nd/");
        packSrcDef.Add(PACK_TYPE.UI_COMMON_PREFABS, "UIs/Common/Prefabs/");
        packSrcDef.Add(PACK_TYPE.BOOT_REFS, "InAppUIs/Common/Refs/");
        packSrcDef.Add(PACK_TYPE.UI_BOOT_TITLE_PREFABS, "InAppUIs/Scenes/BootTitle/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_BOOT_FIRST_LOAD_PREFABS, "InAppUIs/Scenes/FirstLoad/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_AVATAR_PREFABS, "UIs/Scenes/Avatar/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_BINDER_PREFABS, "UIs/Scenes/Binder/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_CHARA_MAKE_REFS, "UIs/Scenes/CharaMake/Refs/");
        packSrcDef.Add(PACK_TYPE.UI_CHARA_MAKE_PREFABS, "UIs/Scenes/CharaMake/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_COCKPIT_REFS, "UIs/Scenes/Cockpit/Refs/");
        packSrcDef.Add(PACK_TYPE.UI_COCKPIT_PREFABS, "UIs/Scenes/Cockpit/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_DECK_EDIT_PREFABS, "UIs/Scenes/DeckEdit/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_LOST_ARCHIVE_REFS, "UIs/Scenes/LostArchive/Refs/");
        packSrcDef.Add(PACK_TYPE.UI_LOST_ARCHIVE_PREFABS, "UIs/Scenes/LostArchive/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_RANKERS_BASE_REFS, "UIs/Scenes/RankersUnionBase/Refs/");
        packSrcDef.Add(PACK_TYPE.UI_RANKERS_BASE_PREFABS, "UIs/Scenes/RankersUnionBase/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_RANKING_BOARD_REFS, "UIs/Scenes/RankingBoard/Refs/");
        packSrcDef.Add(PACK_TYPE.UI_RANKING_BOARD_PREFABS, "UIs/Scenes/RankingBoard/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_WORLD_MAP_REFS, "UIs/Scenes/WorldMap/Refs/");
        packSrcDef.Add(PACK_TYPE.UI_WORLD_MAP_PREFABS, "UIs/Scenes/WorldMap/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_STAFF_ROLL_PREFABS, "UIs/Scenes/StaffRoll/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_GACHA_PREFABS, "UIs/Scenes/Gacha/Prefabs/");
        packSrcDef.Add(PACK_TYPE.MODEL_CHARA_P_COMMON, "Models/Chara/p/Materials/");
        // The row is "Models/Chara/p/Costume/" + "{0}" + "Textures/" =
        // "Models/Chara/p/Costume/{0}Textures/", so the sub-path must end in a slash: "A/" gives
        // "Models/Chara/p/Costume/A/Textures/", and a null sub-path gives
        // "Models/Chara/p/Costume/Textures/".
        packSrcDef.Add(PACK_TYPE.MODEL_CHARA_P_CLASS_TEX, getPath(TYPE.MODEL_CHARA_P_COSTUME) + POSTFIX + "Textures/");
        packSrcDef.Add(PACK_TYPE.MODEL_CHARA_P_CLASS_MAT, getPath(TYPE.MODEL_CHARA_P_COSTUME) + POSTFIX + "Materials/");
        // Built in the same way from the dungeon points folder, giving
        // "Models/Dungeon/Points/{0}FBX/Materials/", with the sub-path inserted before "FBX/".
        packSrcDef.Add(PACK_TYPE.DUN_POINT_MATERIALS, getPath(TYPE.MODEL_DUNGEON_POINTS) + POSTFIX + "FBX/Materials/");
        packSrcDef.Add(PACK_TYPE.DUN_ADD2D_TEXTURES, "AdditiveDungeon2D/Textures/");
        // Here "{0}" ends the row, so getPackSrc(DUN_ADD2D_BACK_GROUND, s) is
        // "AdditiveDungeon2D/BG/" followed by s, and a null s leaves just "AdditiveDungeon2D/BG/".
        packSrcDef.Add(PACK_TYPE.DUN_ADD2D_BACK_GROUND, "AdditiveDungeon2D/BG/" + POSTFIX);
        packSrcDef.Add(PACK_TYPE.DUN_ADD2D_PREFABS, "AdditiveDungeon2D/Prefabs/" + POSTFIX);
        packSrcDef.Add(PACK_TYPE.DUN_ADD3D_TEXTURES, "AdditiveDungeon3D/Textures/");
        packSrcDef.Add(PACK_TYPE.DUN_ADD3D_PREFABS, "AdditiveDungeon3D/Prefabs/" + POSTFIX);
        packSrcDef.Add(PACK_TYPE.ANIM_BATTLE_PLAYER, "Motions/Battle/p_battle/" + POSTFIX);
        packSrcDef.Add(PACK_TYPE.ANIM_BATTLE_ENE_ELI_REFS, "Motions/Battle/r_battle/");
        packSrcDef.Add(PACK_TYPE.ANIM_BATTLE_ENEMY, "Motions/Battle/f_battle/" + POSTFIX);
        packSrcDef.Add(PACK_TYPE.ANIM_BATTLE_ELIMINATOR, "Motions/Battle/e_battle/" + POSTFIX);
        packSrcDef.Add(PACK_TYPE.ANIM_GACHA, "Motions/Gacha/");
        packSrcDef.Add(PACK_TYPE.EFF_CAMERA, "EffectCameras/");
        packSrcDef.Add(PACK_TYPE.EFF_FIELD_COMMON_REFS, "PackedEffects/Refs/FieldCommon/");
        packSrcDef.Add(PACK_TYPE.EFF_FIELD_COMMON_PREFABS, "PackedEffects/Prefabs/FieldCommon/");
        packSrcDef.Add(PACK_TYPE.EFF_BATTLE_COMMON_PREFABS, "Effects/Prefabs/BattleCommon/");
        packSrcDef.Add(PACK_TYPE.EFF_RANKERS_BASE, "Effects/Prefabs/Base/");
        packSrcDef.Add(PACK_TYPE.EFF_EX_RANKER, "Effects/Prefabs/ExRanker/");
        packSrcDef.Add(PACK_TYPE.EFF_ENEMY, "Effects/Prefabs/Enemy/" + POSTFIX);
        packSrcDef.Add(PACK_TYPE.EFF_ELIMINATOR, "Effects/Prefabs/Eliminator/" + POSTFIX);
        packSrcDef.Add(PACK_TYPE.EFF_GACHA, "Effects/Prefabs/gacha/");
        packSrcDef.Add(PACK_TYPE.EFF_KICKER_COMMON, "EffectkickersByPath/common/");
        packSrcDef.Add(PACK_TYPE.EFF_KICKER_HIT_EFFECT, "EffectkickersByPath/HitEffect/");
        packSrcDef.Add(PACK_TYPE.EFF_KICKER_PLAYER, "EffectkickersByPath/player/");
        packSrcDef.Add(PACK_TYPE.EFF_KICKER_OTHER, "EffectkickersByPath/other/");
        packSrcDef.Add(PACK_TYPE.EFF_KICKER_EX_RANKER, "EffectkickersByPath/ex_rank/");
        packSrcDef.Add(PACK_TYPE.EFF_KICKER_ENEMY, "EffectkickersByPath/enemy/" + POSTFIX);
        packSrcDef.Add(PACK_TYPE.EFF_KICKER_ELIMINATOR, "EffectkickersByPath/eliminator/" + POSTFIX);
        packSrcDef.Add(PACK_TYPE.EFF_KICKER_GACHA, "EffectkickersByPath/gacha/");
        packSrcDef.Add(PACK_TYPE.SE_COMMON, "Sounds/SE/Common/");
        packSrcDef.Add(PACK_TYPE.SE_DUNGEON_COMMON, "Sounds/SE/Dungeon/Common/");
        packSrcDef.Add(PACK_TYPE.SE_BATTLE_COMMON, "Sounds/SE/Battle/Common/");
        packSrcDef.Add(PACK_TYPE.SE_DUNGEON_ENEMY, "Sounds/SE/Dungeon/Enemy/" + POSTFIX);
        packSrcDef.Add(PACK_TYPE.SE_BATTLE_ENEMY, "Sounds/SE/Battle/Enemy/" + POSTFIX);
        packSrcDef.Add(PACK_TYPE.VOICE, "Sounds/Voice/" + POSTFIX);
        packSrcDef.Add(PACK_TYPE.SHADER, "Shaders/");
        packSrcDef.Add(PACK_TYPE.SE_DUNGEON_ELIMINATE_UNIQUE, "Sounds/SE/Dungeon/EliminateUnique/" + POSTFIX);
        packSrcDef.Add(PACK_TYPE.BGM_CHARA_DUNGEON, "Sounds/BGM/CharaDungeon/");
        packSrcDef.Add(PACK_TYPE.DUNGEON_ITEM_MAIN, "DungeonItems/Main/");
        packSrcDef.Add(PACK_TYPE.UI_SELECT_SERVER, "UIs/Scenes/SelectServer/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_TITLE_ANDROID, "UIs/Scenes/TitleAndroid/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_MY_PAGE, "UIs/Scenes/MyPage/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_OGRE, "UIs/Scenes/Ogre/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_GIFT, "UIs/Scenes/Gift/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_HELP, "UIs/Scenes/Help/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_STATUS, "UIs/Scenes/Status/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_SETTING, "UIs/Scenes/Setting/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_CARD_LIST, "UIs/Scenes/CardList/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_DECK_EDIT_ASSIST_SELECT, "UIs/Scenes/DeckEditAssistSelect/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_SHOP, "UIs/Scenes/Shop/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_INFO_UPDATE, "UIs/Scenes/InfoUpdate/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_ADVERTISEMENT, "UIs/Scenes/Advertisement/Prefabs/");
        packSrcDef.Add(PACK_TYPE.UI_MISSION, "UIs/Scenes/Mission/Prefabs/");
        PACK_SRC = packSrcDef;

        // Only these seven kinds, and the aliases that resolve to them, have a count above 1. The
        // values must stay int literals, because getPackSliceCount unboxes them with (int), and a
        // boxed long or short would throw InvalidCastException.
        Hashtable packSliceCountDef = new Hashtable();
        packSliceCountDef.Add(PACK_TYPE.UI_COCKPIT_PREFABS, 2);
        packSliceCountDef.Add(PACK_TYPE.EFF_FIELD_COMMON_PREFABS, 4);
        packSliceCountDef.Add(PACK_TYPE.EFF_BATTLE_COMMON_PREFABS, 6);
        packSliceCountDef.Add(PACK_TYPE.SE_COMMON, 2);
        packSliceCountDef.Add(PACK_TYPE.SE_DUNGEON_COMMON, 2);
        packSliceCountDef.Add(PACK_TYPE.SE_BATTLE_COMMON, 8);
        packSliceCountDef.Add(PACK_TYPE.VOICE, 4);
        PACK_SLICE_COUNTS = packSliceCountDef;
    }

    /// <summary>
    /// Indexing a Hashtable with a missing key returns null rather than throwing, so a TYPE value
    /// outside the named members, such as a cast integer, yields null; named members and aliases
    /// always find a row.
    /// </summary>
    public static string getPath(TYPE type)
    {
        return PATHS[type] as string;
    }

    /// <summary>
    /// Looks up the name and passes it to string.Format as the format string, with the postfix as
    /// its one argument. getPackPath(VOICE, "B") reads "PackVoice_{0}" and returns "PackVoice_B", a
    /// null postfix leaves "PackVoice_", and getPackPath(SE_COMMON, "B") returns "PackSECommon".
    /// </summary>
    public static string getPackPath(PACK_TYPE type, string postfix = null)
    {
        string path = PACK_PATHS[type] as string;
        // Any literal brace added to a row would be read as part of a format item and must be
        // doubled; a key with no row, such as MAX, gives a null format, and string.Format throws
        // ArgumentNullException.
        return string.Format(path, postfix);
    }

    /// <summary>
    /// Same lookup and formatting as getPackPath, but over source folders, with the sub-path as the
    /// argument. getPackSrc(EFF_ENEMY, "C/") reads "Effects/Prefabs/Enemy/{0}" and returns
    /// "Effects/Prefabs/Enemy/C/", while a fixed row such as SHADER returns "Shaders/" whatever is
    /// passed.
    /// </summary>
    public static string getPackSrc(PACK_TYPE type, string subPath = null)
    {
        string path = PACK_SRC[type] as string;
        return string.Format(path, subPath);
    }

    /// <summary>
    /// Returns the stored count for the kinds in PACK_SLICE_COUNTS and 1 for every other value, MAX
    /// and out-of-range values included. PACK_TYPE.BATTLE, an alias of EFF_BATTLE_COMMON_PREFABS,
    /// returns 6, and UI_GACHA_PREFABS returns 1.
    /// </summary>
    public static int getPackSliceCount(PACK_TYPE type)
    {
        // The ContainsKey check is needed because the indexer returns null for a missing key, and
        // unboxing null with (int) would throw NullReferenceException.
        if (!PACK_SLICE_COUNTS.ContainsKey(type))
        {
            return 1;
        }

        // Unboxes the stored int; alias keys arrive here through their target's value, so
        // SE_INGAME_BATTLE reads the 8 stored for SE_BATTLE_COMMON.
        return (int)PACK_SLICE_COUNTS[type];
    }

}
