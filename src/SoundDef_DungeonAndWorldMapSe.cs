using UnityEngine;

public static partial class SoundDef
{

	/// <summary>
	/// Only the first member has a set value, and every later one counts up by one from it.
	/// Inserting or removing a line shifts the id of every member after it, so add sounds by
	/// renaming a spare.
	/// </summary>
	public enum SE_DUNGEON_PLAYER {		
		/// <summary>
		/// Ids start at 134. The twenty members down to WARP_END take 134 to 153.
		/// </summary>
		MOVE_CBBLED_FLOOR=	134,			//レンガ床を歩く
		MOVE_WOOD_FLOOR,			//木の床を歩く
		MOVE_ANVIL_FLOOR,			//金の床を歩く
		MOVE_SAT_FLOOR,				//砂の床を歩く
		MOVE_MARBLE_FLOOR,			//大理石の床を歩く
		MOVE_GLASS_FLOOR,			//硝子の床を歩く
		MOVE_GRASS_FLOOR,			//草原を歩く
		USE_COOP_CARD,				//カード（協力）を使う
		USE_SOLO_CARD,				//カード（マッチ）を使う
		USE_MOVE_CARD,				//カード（移動）を使う
		USE_PRIZE_CARD,				//カード（解放）を使う
		SHARE_ACT,					//他プレイヤーの行動を見る
		EMOTION_JOY,				//感情（喜び）
		EMOTION_SORROW,				//感情（哀しみ）
		EMOTION_SURVEY,				//感情（究明）
		TORCHES,					//ロウソクの火
		DEAD,						//死亡
		WILL_O_WISP,				//ウィルオウィスプ(あと何回死ねるか?)
		WARP_START,					//ワープ開始
		WARP_END,					//ワープ終了

		/// <summary>
		/// Each card has a fire sound followed by an impact sound. The twelve members run 154 to
		/// 165.
		/// </summary>
		USE_COOP_CARD_BOE_FIRE,			//カード使用（ボエカード）発射音
		USE_COOP_CARD_BOE_IMPACT,		//カード使用（ボエカード）着弾音
		USE_COOP_CARD_AVALANCHE_FIRE,	//カード使用（アバランチカード）発射音
		USE_COOP_CARD_AVALANCHE_IMPACT,	//カード使用（アバランチカード）着弾音
		USE_COOP_CARD_TURKS_FIRE,		//カード使用（タークスカード）発射音
		USE_COOP_CARD_TURKS_IMPACT,		//カード使用（タークスカード）着弾音
		USE_COOP_CARD_CANDY_FIRE,		//カード使用（キャンディカード）発射音
		USE_COOP_CARD_CANDY_IMPACT,		//カード使用（キャンディカード）着弾音
		USE_COOP_CARD_EVIL_GATE_FIRE,	//カード使用（エビルゲートカード）発射音
		USE_COOP_CARD_EVIL_GATE_IMPACT,	//カード使用（エビルゲートカード）着弾音
		USE_COOP_CARD_NIKITA_FIRE,		//カード使用（ニキータカード）発射音
		USE_COOP_CARD_NIKITA_IMPACT,	//カード使用（ニキータカード）着弾音
		/// <summary>
		/// There are six collaboration sets of six lines each, 36 ids in all, from 166 to 201. For
		/// example, SO2_COLLABO_CARD_06 is 201.
		/// </summary>
		FFV_COLLABO_CARD_01,	// コラボカードの呟き_01
		FFV_COLLABO_CARD_02,	// コラボカードの呟き_02
		FFV_COLLABO_CARD_03,	// コラボカードの呟き_03
		FFV_COLLABO_CARD_04,	// コラボカードの呟き_04
		FFV_COLLABO_CARD_05,	// コラボカードの呟き_05
		FFV_COLLABO_CARD_06,	// コラボカードの呟き_06
		RS2_COLLABO_CARD_01,	// コラボカードの呟き_01
		RS2_COLLABO_CARD_02,	// コラボカードの呟き_02
		RS2_COLLABO_CARD_03,	// コラボカードの呟き_03
		RS2_COLLABO_CARD_04,	// コラボカードの呟き_04
		RS2_COLLABO_CARD_05,	// コラボカードの呟き_05
		RS2_COLLABO_CARD_06,	// コラボカードの呟き_06
		NIER_COLLABO_CARD_01,	// コラボカードの呟き_01
		NIER_COLLABO_CARD_02,	// コラボカードの呟き_02
		NIER_COLLABO_CARD_03,	// コラボカードの呟き_03
		NIER_COLLABO_CARD_04,	// コラボカードの呟き_04
		NIER_COLLABO_CARD_05,	// コラボカードの呟き_05
		NIER_COLLABO_CARD_06,	// コラボカードの呟き_06
		DP_COLLABO_CARD_01,	// コラボカードの呟き_01
		DP_COLLABO_CARD_02,	// コラボカードの呟き_02
		DP_COLLABO_CARD_03,	// コラボカードの呟き_03
		DP_COLLABO_CARD_04,	// コラボカードの呟き_04
		DP_COLLABO_CARD_05,	// コラボカードの呟き_05
		DP_COLLABO_CARD_06,	// コラボカードの呟き_06
		VP_COLLABO_CARD_01,	// コラボカードの呟き_01
		VP_COLLABO_CARD_02,	// コラボカードの呟き_02
		VP_COLLABO_CARD_03,	// コラボカードの呟き_03
		VP_COLLABO_CARD_04,	// コラボカードの呟き_04
		VP_COLLABO_CARD_05,	// コラボカードの呟き_05
		VP_COLLABO_CARD_06,	// コラボカードの呟き_06
		SO2_COLLABO_CARD_01,	// コラボカードの呟き_01
		SO2_COLLABO_CARD_02,	// コラボカードの呟き_02
		SO2_COLLABO_CARD_03,	// コラボカードの呟き_03
		SO2_COLLABO_CARD_04,	// コラボカードの呟き_04
		SO2_COLLABO_CARD_05,	// コラボカードの呟き_05
		SO2_COLLABO_CARD_06,	// コラボカードの呟き_06

		/// <summary>
		/// The ten spares take values 202 to 211 and end just below SE_DUNGEON_ENEMY's 212. New
		/// player sounds should rename a spare, because an inserted member would push SPARE_10 to
		/// 212 and clash with ENEMY_APPEAR.
		/// </summary>
		SPARE_01,						//予備
		SPARE_02,						//予備
		SPARE_03,						//予備
		SPARE_04,						//予備
		SPARE_05,						//予備
		SPARE_06,						//予備
		SPARE_07,						//予備
		SPARE_08,						//予備
		SPARE_09,						//予備
		SPARE_10,						//予備
		// Names the callers use: aliases of the sounds above, then sounds of their own (ids from 1371 on, rows in SoundDef_Table.cs).
		E149 = TORCHES,
		DUNGEON_PLAYER_152 = WARP_START,
		DUNGEON_PLAYER_153 = WARP_END,
	};

	//ダンジョンエネミー
	public enum SE_DUNGEON_ENEMY {
		/// <summary>
		/// Set to 212, one past SE_DUNGEON_PLAYER.SPARE_10, so the two enums form one unbroken run
		/// of ids. Moving this start breaks that link.
		/// </summary>
		ENEMY_APPEAR = 212,		//親方の出現
		ENEMY_VANISH,							//親方の消滅
		FLA_CALLING,							//フレインの呟き
		BEL_DEBUFMIST,							//ベレッタトラップのデバフ
		ELE_BASHIRURA,							//エレメイガンナーの足音

		ARC_BURST,								//アークスコールの必殺技(発言入り)	
		ARC_BURST_01,							//アークスコールの必殺技(発言無し)		

		OBY_VISIONBRAKER,						//オブディアンの必殺技(発言入り)
		OBY_VISIONBRAKER_01,					//オブディアンの必殺技(発言無し)		

		FAK_SPECIAL_SEAL,						//ファルケンハインの縛り封じの扉
		NIG_STAMP_KAITEN,						//ナイサの判子の音

		WER_ENG_MONITORING,						//ウェルティメントの機械的音
		ETH_FLOOR_SKILL,						//エレの濡れた音

		DUN_SYMPTOM,							//ダンジョン出現検知
		DUN_APPEAR,								//ダンジョン出現
		DUN_ESCAPE_GATE_OCC,					//脱出ゲート展開中

		DUN_TRACES,								//ダンジョン痕跡
		DUN_BARRIER,							//ダンジョンバリア
		DUN_BARRIER_DISAPPEAR,					//ダンジョンバリア消滅

		DUN_IN_GATEWAY,							//ダンジョン入り口
		DUN_DISAPPEAR,							//ダンジョン消滅

		OMG_MOVE,								//オーメンの会話中移動
		OMG_MOVE_02,							//オーメンの戦闘中移動		
		DRA_MOVE,								//ドライツェンの会話中移動
		DRA_MOVE_02,							//ドライツェンの戦闘中移動				
		KUJ_MOVE,								//クジャの会話中移動			

		DOL_MOVE,								//ドールの会話中移動
		DOL_MOVE_02,							//ドールの戦闘中移動					
		HOK_MOVE,								//ホークアイの会話中移動		
		HOK_MOVE_02,							//ホークアイの戦闘中移動					
		LEZ_MOVE,								//レジェンドアルカナの会話中移動		
		NAS_MOVE,								//ナイサンドールの会話中移動			
		NAS_MOVE_02,							//ナイサンドールの戦闘中移動					
		MOU_MOVE,								//マカイデアの会話中移動		

		/// <summary>
		/// Most special attacks have a trigger sound followed by a landed sound. This block runs
		/// 246 to 268.
		/// </summary>
		OMG_BLASTER_TRIGGER,					//オーメンの必殺技の発動
		OMG_BLASTER_LANDED,						//オーメンの必殺技の着弾
		WDR_FREEZE_TRIGGER,						//ワートリングドラゴンの必殺技の発動
		WDR_FREEZE_LANDED,						//ワートリングドラゴンの必殺技の着弾		
		RDR_EXPLODE_TRIGGER,					//レッドドラゴンの必殺技の発動		
		RDR_EXPLODE_LANDED,						//レッドドラゴンの必殺技の着弾		
		BDR_THUNDERBOLT_TRIGGER,				//ブラッドドラゴンの必殺技の発動		
		BDR_THUNDERBOLT_LANDED,					//ブラッドドラゴンの必殺技の着弾		
		KUJ_SOUL_STEAL_TRIGGER,					//クジャの必殺技の発動		
		KUJ_SOUL_STEAL_LANDED,					//クジャの必殺技の着弾		
		KUJ_SOUL_STEAL_SPHERE,					//クジャの必殺技の発動(球体部分の音)		
		KUJ_SOUL_STEAL_FIRE,					//クジャの必殺技の発動(火炎部分の音)		
		HOK_MAGIC_BULLET_TRIGGER,				//マジックブレッドの必殺技の発動		
		HOK_MAGIC_BULLET_LANDED,				//マジックブレッドの必殺技の着弾		
		DOL_COME_BLACK_TRIGGER,					//ドールの必殺技の発動				
		DOL_COME_BLACK_LANDED,					//ドールの必殺技の着弾				
		LEZ_METEOS_WARM_TRIGGER,				//レジェンドアルカナの必殺技の発動		
		LEZ_METEOS_WARM_LANDED,					//レジェンドアルカナの必殺技の着弾		
		NAS_DEATH_RAY_TRIGGER,					//ナイサンドールの必殺技の発動			
		NAS_DEATH_RAY_LANDED,					//ナイサンドールの必殺技の着		
		MOU_BLACK_HOLE_TRIGGER,					//モウディルブラッキャンの必殺技の発動		
		MOU_BLACK_HOLE_LANDED,					//モウディルブラッキャンの必殺技の着弾		
		SPR_HELLS_GATE_TRIGGER,					//スペルビアの必殺技の発動

		LCF_MOVE,								//Last Castle Fragnantaの会話中移動
		LCF_MOVE_02,							//Last Castle Fragnantaの戦闘中移動					
		LCF_ATTACK_TRIGGER,						//Last Castle Fragnantaの必殺技の発動		
		LCF_ATTACK_LANDED,						//Last Castle Fragnantaの必殺技の着弾

		/// <summary>
		/// The spares run 273 to 277. Use them for new enemy or dungeon sounds so the members above
		/// keep their numbers.
		/// </summary>
		SPARE_01,								//予備
		SPARE_02,								//予備
		SPARE_03,								//予備
		SPARE_04,								//予備
		SPARE_05,								//予備
		// Names the callers use: aliases of the sounds above, then sounds of their own (ids from 1371 on, rows in SoundDef_Table.cs).
		BUFF = 1487,
		ENEMY_HIT = 1488,
		NONE = -1,	// no row, so it names no sound and plays nothing
	};

	//ワールドマップ
	public enum SE_WORLDMAP{
		/// <summary>
		/// This enum starts its own range at 62, so world-map ids run 62 to 71.
		/// </summary>
		DUNGEON_PRESAGE = 62,	//ダンジョン前兆
		DUNGEON_APPEAR,						//ダンジョン出現
		DUNGEON_VANISH,						//ダンジョン消失
		AIR_SHIP,							//飛空艇出航
		MOVE_SCENE,							//シーン移動
		/// <summary>
		/// The spares hold 67 to 71. Renaming one keeps the values of the members above it.
		/// </summary>
		SPARE_01,							//予備
		SPARE_02,							//予備
		SPARE_03,							//予備
		SPARE_04,							//予備
		SPARE_05,							//予備
		// Names the callers use: aliases of the sounds above, then sounds of their own (ids from 1371 on, rows in SoundDef_Table.cs).
		CLICK_BACKGROUND = 1489,
		JUMP_TO_UNIONBASE = 1490,
		WMAP_DUMMY_BOW = 1491,
		WMAP_DUMMY_BGM = 1492,
		WORLDMAP_OPEN = 1493,
		GO_NEXT_DUNGEON = 1494,
	};	
}
