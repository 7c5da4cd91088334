/*
 * Keeps the on-screen stack of UI overlays and dialogs: it gives each one a layer and rising panel
 * depths, can back it with a screen mask that catches touches, and tears these down again. init
 * must run first, because it preloads the system prefabs used for the connecting and loading
 * indicators, the system dialogs and the screen masks. dispOverlay and its wrappers record an
 * overlay in _overlays, raise the per-layer depth and count, and pass endDispOverlay to the
 * overlay's onStart; endDispOverlay reverses those steps. The many create methods instead load a
 * prefab asynchronously from a pack and hand back the new, initialised dialog through a callback,
 * leaving the load handle with the caller.
 */
using UnityEngine;

using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class OverlayManager : SingletonBaseWithGameObject<OverlayManager> {
	/// <summary>
	/// Depth given to masks created with dispUnderDepth set. It is one below the base, so such
	/// masks sit beneath everything numbered from the base, and they leave the per-layer depth
	/// counter untouched.
	/// </summary>
	public const int UNDER_OVERLAY_DEPTH = 99;
	/// <summary>
	/// Starting value of each per-layer depth counter. The first mask or panel shown on a layer
	/// gets the base plus one, and endDispOverlay sets the counter back to this value whenever the
	/// layer's shown count falls to zero.
	/// </summary>
	public const int OVERLAY_DEPTH = 100;

	//Prefabs
	private const string SCREEN_MASK_PREFAB						= "Overlay/ScreenMask";
	private const string CUT_OUT_SCREEN_MASK_PREFAB				= "Overlay/CutOutScreenMask";

	/// <summary>
	/// System prefab names carry their own folder prefix and are loaded as they stand by
	/// initRoutine. The shorter names further down get "Overlay/" put in front of them by
	/// createOverlay and are loaded from whichever pack each create helper chooses.
	/// </summary>
	private const string CONNECTING_SMALL_PREFAB
		= "Overlay/SystemDialogConnectingSmall";
	private const string LOADING_SMALL_PREFAB
		= "Overlay/SystemDialogLoadingSmall";
	private const string SINGLE_BUTTON_DIALOG_PREFAB
		= "Overlay/SystemDialogSingleButton";
	private const string DOUBLE_BUTTON_DIALOG_PREFAB
		= "Overlay/SystemDialogDoubleButton";
	private const string TRIPLE_BUTTON_DIALOG_PREFAB
		= "Overlay/SystemDialogTripleButton";
	private const string WEB_VIEW_DIALOG_PREFAB
		= "Overlay/SystemDialogWebView";

	private const string CHANGE_AVATAR_CATEGORY_PREFAB
		= "ChangeAvatarCategoryDialog";
	private const string AVATAR_ZOOM_DIALOG_PREFAB
		= "AvatarZoomDialog";
	private const string AVATAR_FILTER_DIALOG_SINGLE_ORDER_SELECT = "AvatarFilterDialogSingleOrderSelect";
	private const string AVATAR_FILTER_CLASS_DIALOG_SINGLE_ORDER_SELECT = "AvatarFilterClassDialogSingleOrderSelect";
	private const string AVATAR_FILTER_GRADE_DIALOG_SINGLE_ORDER_SELECT = "AvatarFilterGradeDialogSingleOrderSelect";
	private const string CONDITION_DIALOG_PREFAB
		= "ConditionDialog";
	private const string COMMON_DIALOG_DUNGEON_CHARGE_PREFAB
		= "CommonDialogDungeonCharge";
	private const string CONTINUE_DIALOG_PREFAB
		= "ContinueDialog";
	private const string DUNGEON_INFO_DIOLOG_PREFAB
		= "DungeonInformationDialog";
	private const string DUNGEON_RESULT_RANKING_DIALOG_PREFAB
		= "DungeonResultRankingDialog";
	private const string ENEMY_STATUS_DIALOG_PREFAB
		= "EnemyStatusDialog";
	private const string HERO_QUESTIONNAIRE_DIALOG_PREFAB
		= "HeroQuestionnaireDialog";
	private const string HERO_QUESTIONNAIRE_RESULT_DIALOG_PREFAB
		= "HeroQuestionnaireResultDialog";
	private const string HERO_RESULT_PRIZE_DIALOG_PREFAB
		= "HeroResultPrizeDialog";
	private const string HERO_RESULT_WATCH_PRIZE_DIALOG_PREFAB
		= "HeroResultPrizeWacthDialog";
	private const string ICON_INFO_DIALOG_PREFAB
		= "IconInfoDialog";
	private const string MISSION_CLEAR_BONUS_PREFAB
		= "MissionClearBonus";
	private const string MISSION_CLEAR_TOP_RANKER_PREFAB
		= "MissionClearTopRanker";
	private const string MISSION_DIALOG_PREFAB
		= "MissionDialog";
	private const string MONOLITF_ROULETE_PREFAB
		= "MonolithRoulette";
	private const string PRIZE_CONFIRM_DIALOG_PREFAB
		= "PrizeConfirmDialog";
	private const string PRIZE_DIALOG_PREFAB
		= "PrizeDialog";
	private const string PRIZE_SELECTION_DIALOG_PREFAB
		= "PrizeSelectionDialog";
	private const string QUESTION_CHOICE_DIALOG_PREFAB
		= "QuestionChoiceDialog";
	private const string RANKERS_ACTION_RESULT_SCROLLVIEW_DIALOG_PREFAB
		= "RankersActionResultScrollview";
	private const string RELOAD_CATEGORY_SELECT_DIALOG_PREFAB
		= "ReloadCategorySelectDialog";
	private const string TEMP_ITEM_DIALOG_PREFAB
		= "TempItemDialog";
	private const string TREASURE_BOX_DIALOG_PREFAB
		= "TreasureBoxDialog";

	private const string COMMON_DIALOG_SINGLE_BUTTON_PREFAB
		= "CommonDialogSingleButton";
	private const string COMMON_DIALOG_DOUBLE_BUTTON_PREFAB
		= "CommonDialogDoubleButton";
	private const string COMMON_DIALOG_THREE_BUTTON_PREFAB
		= "CommonDialogThreeButton";
	private const string COMMON_DIALOG_SCROLLVIEW_PREFAB
		= "CommonDialogScrollview";
	private const string COMMON_DIALOG_SCROLLVIEW_DOUBLE_BUTTON_PREFAB
		= "CommonDialogScrollviewDoubleButton";
	private const string COMMON_DIALOG_SINGLE_ORDER_SELECT_PREFAB
		= "CommonDialogSingleOrderSelect";
	private const string COMMON_DIALOG_DOUBLE_ORDER_SELECT_PREFAB
		= "CommonDialogDoubleOrderSelect";
	private const string COMMON_DIALOG_TRIPLE_ORDER_SELECT_PREFAB
		= "CommonDialogTripleOrderSelect";
	private const string COMMON_DIALOG_CHARACTER_HP_DOUBLE_BUTTON_PREFAB
		= "CommonDialogCharacterHpDoubleButton";
	private const string COMMON_DIALOG_WEB_VIEW_PREFAB
		= "CommonDialogWebView";
	private const string TREASURE_INFO_DIALOG_PREFAB
		= "TreasureInfoDialog";
	private const string TREASURE_GET_DIALOG_PREFAB
		= "TreasureGetDialogSingleButton";
	private const string FOUND_TREASURE_GET_DIALOG_PREFAB
		= "FoundTreasureGetDialogSingleButton";
	private const string INPUT_DIALOG_PREFAB
		= "InputDialog";
	private const string MASTER_CARD_INFO_PREFAB
		= "MasterCardInfoDialog";
	private const string CARD_INFO_PREFAB
		= "CardInfoDialog";
	private const string RANKING_DIALOG_PREFAB
		= "RankingDialog";
	private const string RECOMMEND_DIALOG_PREFAB
		= "CommonDialogRecommend";
	private const string RANKING_POINT_UP_CONDITION_DIALOG_PREFAB
		= "RankingPointUpConditionDialog";
	private const string CARD_SALE_DIALOG_PREFAB
		= "CardSaleDialog";
	private const string ITEM_DIALOG_PREFAB
		= "ItemDialog";
	private const string INFO_DIALOG_PREFAB
		= "CockpitInfoDialog";
	private const string HELP_DIALOG_PREFAB
		= "InfoHelpDialog";
	private const string SHOP_DIALOG_PREFAB
		= "ShopDialog";
	private const string SHOP_BUY_NON_BILLING_DIALOG_PREFAB
		= "ShopBuyNonBillingDialog";
	private const string LOST_POPUP_DIALOG_PREFAB
		= "LostArchiveDialogPopup";
	private const string SHOP_BUY_BILLING_DIALOG_PREFAB
		= "ShopBuyBillingDialog";
	private const string NOTICE_DETAIL_DIALOG_PREFAB
		= "NoticeDetailDialog";
	private const string SHOP_AGE_INPUT_DIALOG_PREFAB
		= "ShopAgeInputDialog";
	private const string SHOP_AGE_CONFIRM_DIALOG_PREFAB
		= "ShopAgeConfirmDialog";
	private const string COMMON_DIALOG_CONNECTING_SMALL_PREFAB
		= "CommonDialogConnectingSmall";
	private const string TREASURE_SIMPLE_DISP_DIALOG_PREFAB
		= "TreasureSimpleDispDialog";
	private const string IMAGE_SIMPLE_DISP_DIALOG_PREFAB
		= "ImageSimpleDispDialog";
	private const string SERIAL_CODE_INPUT_DIALOG_PREFAB
		= "SerialCodeInputDialog";
	private const string CONFIG_DIALOG_PREFAB
		= "ConfigDialog";
	private const string BILLING_STONE_CONFIRM_DIALOG_PREFAB
		= "BillingStoneConfirmDialog";
	private const string COMMON_DIALOG_LOADING_SMALL_PREFAB
		= "CommonDialogLoadingSmall";
	private const string ACCOUNT_INVITE_CODE_CONFIRM_DIALOG_PREFAB
		= "AccountInviteCodeConfirmDialog";
	private const string NOTICE_LIST_DIALOG_PREFAB
		= "NoticeListDialog";
	private const string CHARACTER_SELECT_DIALOG_PREFAB
		= "CharacterSelectDialog";
	private const string COMMON_DIALOG_MINI_MASSAGE_PREFAB
		= "CommonDialogMiniInfo";
	private const string TOUCH_SCREEN_PREFAB
		= "TouchScreen";
	private const string MESSAGE_WINDOW_PREFAB
		= "MessageWindow";
	private const string TUTORIAL_MESSAGE_WINDOW_PREFAB
		= "TutorialMessageWindow";

	private const string DECK_SELECT_DIALOG_PREFAB
		= "DeckSelectDialog";

	private const string LOST_DIALOG_ENEMY_PREFAB
		= "LostArchiveDialogEnemy";

	private const string LOST_GET_CARD_PREFAB
		= "LostArchiveGetCard";

	private const string FRIEND_DETAIL_DIALOG_PREFAB
		= "FriendDetailDialog";
	private const string FRIEND_LIST_DIALOG_PREFAB
		= "FriendListDialog";
	private const string REST_DIALOG_PREFAB
		= "RestDialog";
	private const string RIVAL_DETAIL_DIALOG_PREFAB
		= "RivalDetailDialog";

	private const string GET_MASTER_MEDAL_CONFIRM_DIALOG_PREFAB
		= "GetMasterMedalConfirmDialog";

	private const string CONFIRM_CLAN_ID_DIALOG_PREFAB
		= "ClanIdCopyDialog";
	private const string CLAN_ID_RESULT_DIALOG_PREFAB
		= "ClanIdResultDialog";
	private const string CLAN_INPUT_DIALOG_PREFAB
		= "ClanInputDialog";
	private const string DUNGEON_RE_CHALLENGE_PREFAB
		= "DungeonReChallengeDialog";
	private const string GIFT_BOX_PREFAB
		= "GiftBoxDialog";
	private const string RANKING_RESULT_DIALOG_PREFAB
		= "RankingResultDialog";
	private const string RANKING_RESULT_LIST_DIALOG_PREFAB
		= "RankingResultListDialog";
	private const string SELECT_GET_AVATAR_CONFIRM_DIALOG_PREFAB
		= "SelectGetAvatarConfirmDialog";
	private const string SELECT_GET_AVATAR_DIALOG_PREFAB
		= "SelectGetAvatarDialog";
	private const string SELECT_GET_AVATAR_LAST_CONFIRM_DIALOG_PREFAB
		= "SelectGetAvatarLastConfirmDialog";

	/// <summary>
	/// Exactly these eight prefabs are preloaded by initRoutine from the APP_SYSTEM pack.
	/// getSystemOverlayPrefab can only return prefabs named here, so every system indicator, system
	/// dialog and screen mask depends on this list.
	/// </summary>
	private static readonly List<string> SYSTEM_OVERLAYS
		= new List<string>() {
			SCREEN_MASK_PREFAB,
			CUT_OUT_SCREEN_MASK_PREFAB,
			CONNECTING_SMALL_PREFAB,
			LOADING_SMALL_PREFAB,
			SINGLE_BUTTON_DIALOG_PREFAB,
			DOUBLE_BUTTON_DIALOG_PREFAB,
			TRIPLE_BUTTON_DIALOG_PREFAB,
			WEB_VIEW_DIALOG_PREFAB
		};

	/// <summary>
	/// Every overlay currently shown through dispOverlay, in the order it was started.
	/// endDispOverlay treats the last entry as the top one when it decides whether to lower the
	/// depth counter.
	/// </summary>
	private List<AbstractOverlay> _overlays
		= new List<AbstractOverlay>();
	/// <summary>
	/// Screen masks started through startDispScreenMask. Cut-out masks never go into this list.
	/// </summary>
	private List<ScreenMask> _screenMasks
		= new List<ScreenMask>();
	/// <summary>
	/// Pairs an overlay with the mask created for it, so endDispOverlay can end that mask and
	/// endDispScreenMask can drop the pairing by value. Its Count is also passed to setAlpha as the
	/// number of masks already paired when a new mask is made.
	/// </summary>
	private Dictionary<AbstractOverlay, ScreenMask> _overlayScreenMasks
		= new Dictionary<AbstractOverlay, ScreenMask>();
	/// <summary>
	/// Number of overlays shown on each layer. Because the type is uint, endDispOverlay checks for
	/// zero before it decrements. startDispOverlay indexes this dictionary directly, so an overlay
	/// whose layer is not one of these three keys throws KeyNotFoundException there.
	/// </summary>
	private Dictionary<int, uint> _dispOverlayCount
		= new Dictionary<int, uint>() {
			{ (int)Def.OverlayLayer.Game2D,		0 },
			{ (int)Def.OverlayLayer.Near2D,		0 },
			{ (int)Def.OverlayLayer.System2D,	0 }
		};
	/// <summary>
	/// Running depth counter per layer, holding the last depth handed out. Near2D has no entry at
	/// start, so every method that reads this dictionary first adds the layer at OVERLAY_DEPTH when
	/// it is missing.
	/// </summary>
	private Dictionary<int, int> _currentDepth
		= new Dictionary<int, int>() {
			{ (int)Def.OverlayLayer.Game2D,		OverlayManager.OVERLAY_DEPTH },
			{ (int)Def.OverlayLayer.System2D,	OverlayManager.OVERLAY_DEPTH }
		};

	/// <summary>
	/// Maps prefab name to IHandle for the preloaded system prefabs. initRoutine fills it and
	/// OnDestroy unloads it. Hashtable.Add throws on a repeated key, so calling init a second time
	/// on the same instance fails.
	/// </summary>
	private Hashtable _systemOverlayHdls
		= new Hashtable();
	/// <summary>
	/// Maps prefab name to the single live instance of the connecting or loading indicator. Whether
	/// a key is present is how those methods tell if the indicator is up.
	/// </summary>
	private Hashtable _systemOverlays
		= new Hashtable();

	/// <summary>
	/// Reference count of dispSystemConnecting calls not yet matched by endSystemConnecting. The
	/// indicator itself is removed only by Update, after this count has reached zero.
	/// </summary>
	private int _connectingCount;
	/// <summary>
	/// Minimum display window in milliseconds. It is added to the current time to get
	/// _connectingEndTime each time the connecting count rises from zero.
	/// </summary>
	private int _connectingDispMilliSec;
	/// <summary>
	/// Earliest time at which Update may remove the connecting indicator once nothing holds it.
	/// </summary>
	private System.DateTime _connectingEndTime;

	/// <summary>
	/// Runs initRoutine as a coroutine on this component, so the call returns at once. onEnd fires
	/// only after every system prefab has loaded, and the system display methods clone those
	/// prefabs, so callers should wait for it.
	/// </summary>
	public void init( System.Action onEnd ) {
		base.StartCoroutine( this.initRoutine( onEnd ) );
	}

	public void dispSystemConnecting(
			AbstractScreenMask.ALPHA_TYPE alphaType = AbstractScreenMask.ALPHA_TYPE.ZERO
	) {
		// Shows the small connecting indicator on System2D, or only raises the count if it is
		// already counted. Example: two calls followed by one endSystemConnecting leave the count
		// at 1 and the indicator up. A second end call drops the count to 0, and Update removes
		// the indicator once _connectingEndTime has passed.
		if( _connectingCount > 0 ) {
			// 表示済み
			++_connectingCount;
			return;
		}

		// The instance can still exist with a zero count while Update waits for the end time. In
		// that case it is reused and not created again.
		if( !_systemOverlays.ContainsKey( CONNECTING_SMALL_PREFAB ) ) {
			// If the prefab is not available, the method returns without counting, so a later
			// endSystemConnecting finds a zero count and does nothing.
			if( !this.instantiateSystemOverlay<AbstractOverlay>(
				CONNECTING_SMALL_PREFAB,
				( overlay ) => {
					// instantiateSystemOverlay runs this callback synchronously, so the key is
					// stored before the method goes on to raise the count.
					_systemOverlays.Add( CONNECTING_SMALL_PREFAB, overlay );
					this.dispSystemOverlay( alphaType, overlay );
				}
			) ) {
				return;
			}
		}
		++_connectingCount;
		// The end time is recalculated each time the count rises from zero. If this runs at time t
		// with a 500 ms window, Update hides the indicator only once now is later than t plus 500
		// ms.
		_connectingEndTime = TimeManager.getInstance().now()
							+ new System.TimeSpan( 0, 0, 0, 0, _connectingDispMilliSec );
	}

	public void endSystemConnecting() {
		// Only lowers the reference count, and the early return keeps it from going negative.
		// Hiding is left to Update, so the indicator stays up for at least the display window even
		// when the matching end call comes sooner.
		if( _connectingCount <= 0 ) {
			// 未表示
			return;
		}
		--_connectingCount;
		if( _connectingCount > 0 ) {
			// 継続
			return;
		}
	}
	public void dispSystemLoading(
		AbstractScreenMask.ALPHA_TYPE alphaType = AbstractScreenMask.ALPHA_TYPE.ZERO,
		CommonDialogLoadingSmallParam param = null
	) {
		// Shows the loading indicator once. A second call while it is up is ignored, not counted,
		// so a single endSystemLoading removes it no matter how many show calls came before.
		if( _systemOverlays.ContainsKey( LOADING_SMALL_PREFAB ) ) {
			// すでに表示中なら弾く
			return;
		}

		// The boolean result is not used. When the prefab is not available nothing is stored, and
		// isDispSystemLoading goes on reporting false.
		this.instantiateSystemOverlay<CommonDialogLoadingSmall>(
			LOADING_SMALL_PREFAB,
			( overlay ) => {
				// A null param is replaced with a default CommonDialogLoadingSmallParam before
				// init runs.
				overlay.init( param!=null ? param : new CommonDialogLoadingSmallParam() );
				_systemOverlays.Add( LOADING_SMALL_PREFAB, overlay );
				this.dispSystemOverlay( alphaType, overlay );
			}
		);
	}
	/// <summary>
	/// Reports true exactly while the loading indicator's key is stored, which runs from a
	/// successful dispSystemLoading to the next endSystemLoading or endDispOverlayAll.
	/// </summary>
	public bool isDispSystemLoading() {
		return _systemOverlays.ContainsKey( LOADING_SMALL_PREFAB );
	}
	public void endSystemLoading() {
		if( !_systemOverlays.ContainsKey( LOADING_SMALL_PREFAB ) ) {
			// 表示されていないなら何もしない
			return;
		}
		// Calls end on the stored overlay and drops the key at once, so a following
		// dispSystemLoading builds a new instance.
		AbstractOverlay overlay
			= _systemOverlays[ LOADING_SMALL_PREFAB ] as AbstractOverlay;
		overlay.end();
		_systemOverlays.Remove( LOADING_SMALL_PREFAB );
	}

	/// <summary>
	/// Shows or hides the waiting indicator (the system loading overlay).
	/// </summary>
	public void showCommonAppWait( bool isShow ) {
		if( isShow ) {
			dispSystemLoading();
		} else {
			endSystemLoading();
		}
	}

	public bool dispSystemDialogSingleButton(
		ICommonDialogSingleButtonParam param,
		AbstractScreenMask.ALPHA_TYPE alphaType
			= AbstractScreenMask.ALPHA_TYPE.DEFAULT
	) {
		// Clones the preloaded single-button prefab, initialises it with param and stacks it on
		// System2D. Returns false and shows nothing when the prefab is not available. These
		// dialogs are not stored in _systemOverlays, so repeated calls stack several copies.
		return this.instantiateSystemOverlay<CommonDialogSingleButton>(
			SINGLE_BUTTON_DIALOG_PREFAB,
			( dialog ) => {
				dialog.init( param );
				this.dispSystemOverlay( alphaType, dialog );
			}
		);
	}

	public bool dispSystemDialogDoubleButton(
		ICommonDialogDoubleButtonParam param,
		AbstractScreenMask.ALPHA_TYPE alphaType
			= AbstractScreenMask.ALPHA_TYPE.DEFAULT
	) {
		// Same path as the single-button dialog, using the double-button prefab and param type.
		return this.instantiateSystemOverlay<CommonDialogDoubleButton>(
			DOUBLE_BUTTON_DIALOG_PREFAB,
			( dialog ) => {
				dialog.init( param );
				this.dispSystemOverlay( alphaType, dialog );
			}
		);
	}

	public bool dispSystemDialogTripleButton(
		ICommonDialogThreeButtonParam param,
		AbstractScreenMask.ALPHA_TYPE alphaType
			= AbstractScreenMask.ALPHA_TYPE.DEFAULT
	) {
		// Same path as the single-button dialog, using the three-button prefab and param type.
		return this.instantiateSystemOverlay<CommonDialogThreeButton>(
			TRIPLE_BUTTON_DIALOG_PREFAB,
			( dialog ) => {
				dialog.init( param );
				this.dispSystemOverlay( alphaType, dialog );
			}
		);
	}

	public bool dispSystemDialogWebView(
		CommonDialogWebViewParam param,
		AbstractScreenMask.ALPHA_TYPE alphaType
			= AbstractScreenMask.ALPHA_TYPE.DEFAULT
	) {
		// Web-view variant of the system dialogs, cloned from the preloaded web-view prefab and
		// shown on System2D through the same path.
		return this.instantiateSystemOverlay<CommonDialogWebView>(
			WEB_VIEW_DIALOG_PREFAB,
			( dialog ) => {
				dialog.init( param );
				this.dispSystemOverlay( dialog );
			}
		);
	}

	/// <summary>
	/// ゲーム用のオーバーレイ(パラメータ入り)
	/// </summary>
	public void dispOverlay( params AbstractOverlay[] overlays ) {
		this.dispOverlay(
			(int)Def.OverlayLayer.Game2D, AbstractScreenMask.ALPHA_TYPE.DEFAULT, true, null,
			overlays
		);
	}

	/// <summary>
	/// ゲーム用のオーバーレイ(パラメータ入り)
	/// </summary>
	public void dispOverlay( System.Action maskCallback, params AbstractOverlay[] overlays ) {
		this.dispOverlay(
			(int)Def.OverlayLayer.Game2D, AbstractScreenMask.ALPHA_TYPE.DEFAULT, true, maskCallback,
			overlays
		);
	}

	/// <summary>
	/// ゲーム用のオーバーレイ(パラメータ入り)
	/// </summary>
	public void dispOverlay( bool attachMask, System.Action maskCallback, params AbstractOverlay[] overlays ) {
		// With attachMask false no screen mask is made, yet the depth counter still advances for
		// the overlay's panels. Stacking order is therefore kept without anything blocking touches
		// to what lies behind.
		this.dispOverlay(
			(int)Def.OverlayLayer.Game2D, AbstractScreenMask.ALPHA_TYPE.DEFAULT, attachMask, maskCallback,
			overlays
		);
	}

	/// <summary>
	/// ゲーム用のオーバーレイ(パラメータ入り)
	/// </summary>
	public void dispOverlay( AbstractScreenMask.ALPHA_TYPE alphaType, params AbstractOverlay[] overlays ) {
		this.dispOverlay(
			(int)Def.OverlayLayer.Game2D, alphaType, true, null,
			overlays
		);
	}

	/// <summary>
	/// ゲーム用のオーバーレイ(パラメータ入り)
	/// </summary>
	public void dispOverlay( AbstractScreenMask.ALPHA_TYPE alphaType, System.Action maskCallback, params AbstractOverlay[] overlays ) {
		this.dispOverlay(
			(int)Def.OverlayLayer.Game2D, alphaType, true, maskCallback,
			overlays
		);
	}

	/// <summary>
	/// ゲーム用のオーバーレイ(パラメータ入り)
	/// </summary>
	public void dispOverlay( AbstractScreenMask.ALPHA_TYPE alphaType, bool attachMask, System.Action maskCallback, params AbstractOverlay[] overlays ) {
		this.dispOverlay(
			(int)Def.OverlayLayer.Game2D, alphaType, attachMask, maskCallback,
			overlays
		);
	}

	/// <summary>
	/// ゲーム用ニア2Dオーバーレイ(パラメータ入り)
	/// </summary>
	public void dispOverlayNear2D( params AbstractOverlay[] overlays ) {
		// Near2D starts without a depth counter entry. The private dispOverlay adds the layer it
		// uses at OVERLAY_DEPTH the first time it sees it.
		this.dispOverlay(
			(int)Def.OverlayLayer.Near2D, AbstractScreenMask.ALPHA_TYPE.DEFAULT, true, null,
			overlays
		);
	}

	/// <summary>
	/// ゲーム用ニア2Dオーバーレイ(パラメータ入り)
	/// </summary>
	public void dispOverlayNear2D( AbstractScreenMask.ALPHA_TYPE alphaType, params AbstractOverlay[] overlays ) {
		this.dispOverlay(
			(int)Def.OverlayLayer.Near2D, alphaType, true, null,
			overlays
		);
	}

	/// <summary>
	/// システム用オーバーレイ(パラメータ入り)
	/// </summary>
	public void dispSystemOverlay(
		params AbstractOverlay[] overlays
	) {
		// System overlays share the same list and counters as game overlays and differ only by
		// layer. endDispGameOverlayAll and pauseGameOverlay use that layer to leave them alone.
		this.dispOverlay(
			(int)Def.OverlayLayer.System2D, AbstractScreenMask.ALPHA_TYPE.DEFAULT, true, null,
			overlays
		);
	}

	/// <summary>
	/// システム用オーバーレイ(パラメータ入り)
	/// </summary>
	public void dispSystemOverlay(
		AbstractScreenMask.ALPHA_TYPE alphaType,
		params AbstractOverlay[] overlays
	) {
		this.dispOverlay(
			(int)Def.OverlayLayer.System2D, alphaType, true, null,
			overlays
		);
	}

	/// <summary>
	/// システム用オーバーレイ(パラメータ入り)
	/// </summary>
	public void dispSystemOverlay(
		AbstractScreenMask.ALPHA_TYPE alphaType,
		System.Action maskCB,
		params AbstractOverlay[] overlays
	) {
		this.dispOverlay(
			(int)Def.OverlayLayer.System2D, alphaType, true, maskCB,
			overlays
		);
	}
	
	/// <summary>
	/// 指定Overlayの非表示
	/// </summary>
	public void endDispOverlay( AbstractOverlay overlay ) {
		// Reverses startDispOverlay: ends the paired mask, trims the depth counter, removes the
		// overlay from _overlays, destroys its GameObject and lowers the per-layer count. A null
		// overlay is ignored.
		if( overlay == null ) {
			return;
		}

		// The layer is read before the object is destroyed, because every counter below is keyed
		// by it.
		int					layer		= overlay.gameObject.layer;

		// The mask is ended even when the overlay is not in _overlays, because this check comes
		// before the early return below.
		if( _overlayScreenMasks.ContainsKey( overlay ) == true ) {
			ScreenMask	screenMask	= _overlayScreenMasks[ overlay ];
			this.endDispScreenMask( screenMask );
			_overlayScreenMasks.Remove( overlay );
		}

		if( _overlays.Contains( overlay ) == true ) {
			// Only the topmost (last-started) overlay lowers the counter, and only by one.
			// Example: from 100, a masked overlay with two panels leaves the counter at 104, and
			// ending it as the top overlay sets it to 103. The reset further down is what brings
			// the counter back to the base once the layer is empty.
			if( _overlays.IndexOf( overlay ) == ( _overlays.Count - 1 ) ) {
				if( _currentDepth.ContainsKey( layer ) == false ) {
					_currentDepth.Add( layer, OVERLAY_DEPTH );
				}
				_currentDepth[ layer ]--;
			}
			_overlays.Remove( overlay );
		}
		else {
			// オーバーレイのリストに含まれていない場合は終了
			return;
		}

		// Destroys the whole GameObject. A second call with the same overlay returns at the
		// Contains check above, because the overlay was already removed from the list.
		GameObject.Destroy( overlay.gameObject );

		if( _dispOverlayCount.ContainsKey( layer ) == false ) {
			_dispOverlayCount.Add( layer, 0 );
		}

		// This guard keeps the unsigned count from wrapping below zero.
		if( _dispOverlayCount[ layer ] > 0 ) {
			_dispOverlayCount[ layer ]--;
		}

		// Once nothing is shown on a layer, its depth counter goes back to the base, so the next
		// overlay there starts again from base plus one, whatever increments were left over.
		if( _dispOverlayCount[ layer ] == 0 ) {
			if( _currentDepth.ContainsKey( layer ) == false ) {
				_currentDepth.Add( layer, OVERLAY_DEPTH );
			}
			_currentDepth[ layer ] = OVERLAY_DEPTH;
		}
	}
	/// <summary>
	/// ゲームのオーバーレイを全て非表示
	/// </summary>
	public void endDispGameOverlayAll() {
		// ゲームオーバーレイのみを抽出
		List<AbstractOverlay> endOverlays = new List<AbstractOverlay>();
		// Matches are collected into a separate list first, because endDispOverlay removes entries
		// from _overlays and that would break a foreach over it. Near2D overlays count as game
		// overlays here; only System2D is kept.
		foreach( AbstractOverlay overlay in _overlays ) {
			if( overlay == null || overlay.gameObject.layer == (int)Def.OverlayLayer.System2D ) {
				continue;
			}
			endOverlays.Add( overlay );
		}

		// 抽出したゲームオーバーレイをすべて終了
		foreach( AbstractOverlay overlay in endOverlays ) {
			this.endDispOverlay( overlay );
		}
	}
	/// <summary>
	/// すべてを非表示
	/// </summary>
	public void endDispOverlayAll() {
		// Loops over an array copy, so entries can leave _overlays during the loop, as happens if
		// forceEnd leads to endDispOverlay.
		AbstractOverlay[]	tmpOverlays = _overlays.ToArray();
		foreach( AbstractOverlay tmpOverlay in tmpOverlays ) {
			tmpOverlay.forceEnd();
		}

		// Next it destroys the connecting and loading indicator objects directly and forgets them.
		// Because _connectingCount is reset, endSystemConnecting calls that arrive afterwards do
		// nothing.
		foreach( AbstractOverlay overlay in _systemOverlays.Values ) {
			if( overlay == null ) {
				continue;
			}
			GameObject.Destroy( overlay.gameObject );
		}
		_systemOverlays.Clear();
		_connectingCount = 0;
	}

	public void endDispScreenMask( ScreenMask mask ) {
		// Starts the mask's frame-out and removes it from both tracking collections. One mask is
		// paired with several overlays when dispOverlay starts them together, and the linear scan
		// below removes only the first pairing it finds.
		if( mask == null ) {
			return;
		}
		mask.frameOut();

		if( _screenMasks.Contains( mask ) == true ) {
			_screenMasks.Remove( mask );
		}

		if( _overlayScreenMasks.ContainsValue( mask ) == true ) {
			AbstractOverlay	useOverlay = null;
			foreach( KeyValuePair<AbstractOverlay, ScreenMask> item in _overlayScreenMasks ) {
				if( item.Value == mask ) {
					useOverlay = item.Key;
					break;
				}
			}

			if( useOverlay != null ) {
				_overlayScreenMasks.Remove( useOverlay );
			}
		}
	}

	public ScreenMask dispScreenMask(
		int							layer,
		AbstractScreenMask.ALPHA_TYPE	alphaType,
		System.Action					touchedCallback = null,
		bool						dispUnderDepth	= false
	) {
		// Shows a standalone mask that is not tied to any overlay, at the next depth of the given
		// layer, or at UNDER_OVERLAY_DEPTH when dispUnderDepth is set. The caller ends it with
		// endDispScreenMask.
		ScreenMask mask = createScreenMask( alphaType, touchedCallback, layer, dispUnderDepth );
		startDispScreenMask( mask );
		return mask;
	}

	public ScreenMask dispScreenMask(
		System.Action touchedCallback = null
	) {
		// Shorthand for a mask on Game2D with the DEFAULT alpha, placed above the current
		// overlays.
		return this.dispScreenMask( (int)Def.OverlayLayer.Game2D, AbstractScreenMask.ALPHA_TYPE.DEFAULT, touchedCallback, false );
	}

	public CutOutScreenMask dispCutOutScreenMask(
		int							layer,
		AbstractScreenMask.ALPHA_TYPE	alphaType,
		System.Action					touchedCallback = null,
		bool						dispUnderDepth	= false
	) {
		// Cut-out masks get the full cut-out range and then frame in. They are not put in
		// _screenMasks, so endDispCutOutScreenMask only frames them out, and the caller holds the
		// only reference to them.
		CutOutScreenMask mask = createCutOutScreenMask( alphaType, touchedCallback, layer, dispUnderDepth );
		mask.setCutOutRangeFull();
		startDispCutOutScreenMask( mask );
		return mask;
	}

	public CutOutScreenMask dispCutOutScreenMask(
		System.Action touchedCallback = null
	) {
		// This shorthand uses the PALE alpha, where dispScreenMask's shorthand uses DEFAULT.
		return this.dispCutOutScreenMask( (int)Def.OverlayLayer.Game2D, AbstractScreenMask.ALPHA_TYPE.PALE, touchedCallback, false );
	}

	public void endDispCutOutScreenMask( CutOutScreenMask mask ) {
		if( mask == null ) {
			return;
		}
		mask.frameOut();
	}

	public bool isForeground( AbstractOverlay overlay ) {
		// 最大の深度を検索
		int maxPanelDepth = 0;
		foreach (AbstractOverlay o in this._overlays) {
			if (o.uiPanels == null               ||
				o.uiPanels[0]     == null        ) { continue; }
			
			if( maxPanelDepth < o.uiPanels[0].depth ) {
				maxPanelDepth = o.uiPanels[0].depth;
			}
		}

		// 引数のオーバーレイの深度と比較
		if( overlay.uiPanels == null ) {
			return false;
		}

		if( overlay.uiPanels[ 0 ] == null ) {
			return false;
		}

		return (overlay.uiPanels[0].depth == maxPanelDepth);
	}

	public bool isDispAnyOverLay() {
		// Counts game and system overlays alike. The connecting and loading indicators count too,
		// because they also pass through dispSystemOverlay.
		return _overlays.Count > 0;
	}

	public void pauseGameOverlay() {
		// Disables every currently enabled Behaviour on the active children of each non-System2D
		// overlay. Which components were switched off is not stored anywhere, so turning them back
		// on falls to the caller.
		int count = _overlays.Count;
		for( int i = 0 ; i < count ; ++i ) {
			AbstractOverlay overlay = _overlays[ i ];
			if( overlay == null ) {
				continue;
			}
			if( overlay.gameObject.layer == (int)Def.OverlayLayer.System2D ) {
				continue;
			}

			Behaviour[]  bs = overlay.gameObject.GetComponentsInChildren<Behaviour>();
			// Filtering to the enabled components first keeps those that were already disabled out
			// of the loop.
			Behaviour[] bs2 = System.Array.FindAll<Behaviour>( bs, ( b ) => { return b.enabled; } );
			foreach( Behaviour b in bs2 ) {
				b.enabled = false;
			}
		}
	}

	IEnumerator initRoutine( System.Action onEnd ) {

		// Starts one high-priority async load for each entry of SYSTEM_OVERLAYS, then polls once
		// per frame until every handle reports loaded. The loop always yields at least one frame,
		// even if every load completes at once, and it has no timeout, so a load that never
		// finishes keeps onEnd from ever firing.
		ResourceManager rm = ResourceManager.getInstance();

		foreach( string prefab in SYSTEM_OVERLAYS ) {

			IHandle	hdl = rm.loadAsync<GameObject>(
				PathDef.PACK_TYPE.APP_SYSTEM,
				prefab,
				null,
				ResourceManager.IMPORTANCE.IMMEDIATE, NetworkRequest.PRIORITY.HIGH,
				false
			);

			// The handle is kept by prefab name, which is how getSystemOverlayPrefab finds it
			// later.
			_systemOverlayHdls.Add( prefab, hdl );
		}

		// ロード完了まで待つ
		bool isLoading = true;
		while( isLoading ) {
			isLoading = false;
			foreach( DictionaryEntry entry in _systemOverlayHdls ) {
				if( rm.isLoaded( entry.Value as IHandle ) == false ) {
					isLoading = true;
					break;
				}
			}
			yield return null;
		}

		// コールバック
		if( onEnd != null ) {
			onEnd();
		}
	}

	protected void Update() {
		// コネクティングの自動非表示
		if( _connectingCount == 0 && _systemOverlays.ContainsKey( CONNECTING_SMALL_PREFAB ) ) {
			System.DateTime now = TimeManager.getInstance().now();
			if( now > _connectingEndTime ) {
				AbstractOverlay overlay = _systemOverlays[ CONNECTING_SMALL_PREFAB ] as AbstractOverlay;
				overlay.end();
				_systemOverlays.Remove( CONNECTING_SMALL_PREFAB );
			}
		}
	}

	protected override void OnDestroy() {
		// Releases the preloaded prefab handles and then destroys the live indicators. If
		// ResourceManager.getInstance returns null, the method stops before either step and the
		// collections are left as they are.
		base.OnDestroy();

		ResourceManager rm = ResourceManager.getInstance();
		if( rm == null ) {
			return;
		}

		foreach( IHandle hdl in _systemOverlayHdls.Values ) {
			rm.unload( hdl );
		}
		_systemOverlayHdls.Clear();

		foreach( AbstractOverlay system in _systemOverlays.Values ) {
			if( system == null ) {
				continue;
			}
			GameObject.Destroy( system.gameObject );
		}
		_systemOverlays.Clear();
		_connectingCount = 0;
	}

	private void startDispOverlay( AbstractOverlay overlay, ScreenMask mask ) {
		// Activates the overlay, calls its onStart with endDispOverlay, records it, and when a
		// mask is given, pairs it with the overlay and starts it. A null overlay is skipped.
		if( overlay == null ) {
			return;
		}

		int				layer		= overlay.gameObject.layer;

		overlay.gameObject.SetActive( true );
		overlay.onStart( this.endDispOverlay );

		_overlays.Add( overlay );
		if( mask != null ) {
			_overlayScreenMasks.Add( overlay, mask );
			startDispScreenMask( mask );
		}

		// Direct indexing: the layer must be one of the keys preset in _dispOverlayCount.
		_dispOverlayCount[ layer ]++;
	}

	private void startDispScreenMask( ScreenMask mask ) {
		// Tracks the mask in _screenMasks and starts its frame-in. A null mask is ignored.
		if( mask == null ) {
			return;
		}
		_screenMasks.Add( mask );
		mask.frameIn();
	}

	private void startDispCutOutScreenMask( CutOutScreenMask mask ) {
		if( mask == null ) {
			return;
		}
		mask.frameIn();
	}

	private ScreenMask createScreenMask(
		AbstractScreenMask.ALPHA_TYPE	alpha,
		System.Action					touchedCallback,
		int							layer,
		bool						dispUnderDepth	= false
	) {
		// Clones the preloaded mask prefab, moves it to the target layer, sets its alpha from the
		// number of masks already paired with overlays, and assigns its depth. Unless
		// dispUnderDepth is set, the layer counter is raised first and its new value is used, so
		// from 100 the mask gets 101 and the overlay panels that follow start above it.
		GameObject prefab	= this.getSystemOverlayPrefab( SCREEN_MASK_PREFAB );
		GameObject obj		= GameObject.Instantiate( prefab ) as GameObject;
		Sys.assert( obj != null, "Cant create the object." );
		
		obj.SetLayerRecursively( layer );

		ScreenMask mask = obj.GetComponent<ScreenMask>();
		Sys.assert( mask != null, "Please add ScreenMask component." );
		mask.setAlpha( alpha, _overlayScreenMasks.Count );

		if( _currentDepth.ContainsKey( layer ) == false ) {
			_currentDepth.Add( layer, OVERLAY_DEPTH );
		}

		int currentDepth = OVERLAY_DEPTH;
		if( dispUnderDepth == true ) {
			currentDepth	= UNDER_OVERLAY_DEPTH;
		}
		else {
			_currentDepth[ layer ]++;
			currentDepth	= _currentDepth[ layer ];
		}

		mask.uiPanel.depth	= currentDepth;
		mask.touchedCallback = touchedCallback;
		// The mask starts framing in here, as soon as it is created.
		mask.frameIn();

		return mask;
	}

	private CutOutScreenMask createCutOutScreenMask(
		AbstractScreenMask.ALPHA_TYPE	alpha,
		System.Action					touchedCallback,
		int							layer,
		bool						dispUnderDepth	= false
	) {
		// Same steps as createScreenMask, but for the cut-out prefab, and it does not frame in
		// here. dispCutOutScreenMask does that after setting the cut-out range.
		GameObject prefab	= this.getSystemOverlayPrefab( CUT_OUT_SCREEN_MASK_PREFAB );
		GameObject obj		= GameObject.Instantiate( prefab ) as GameObject;
		Sys.assert( obj != null, "Cant create the object." );
		
		obj.SetLayerRecursively( layer );

		CutOutScreenMask mask = obj.GetComponent<CutOutScreenMask>();
		Sys.assert( mask != null, "Please add ScreenMask component." );
		mask.setAlpha( alpha, _overlayScreenMasks.Count );

		if( _currentDepth.ContainsKey( layer ) == false ) {
			_currentDepth.Add( layer, OVERLAY_DEPTH );
		}

		int currentDepth = OVERLAY_DEPTH;
		if( dispUnderDepth == true ) {
			currentDepth	= UNDER_OVERLAY_DEPTH;
		}
		else {
			_currentDepth[ layer ]++;
			currentDepth	= _currentDepth[ layer ];
		}

		mask.uiPanel.depth	= currentDepth;
		mask.touchedCallback = touchedCallback;

		return mask;
	}

	private void dispOverlay(
		int							dispLayer,
		AbstractScreenMask.ALPHA_TYPE	alphaType,
		bool						attachMask,
		System.Action					maskCallback,
		params AbstractOverlay[]		overlays
	) {
		
		// Core display path behind every public dispOverlay, dispOverlayNear2D and
		// dispSystemOverlay. A null array returns at once. The first element is read below, so the
		// array must hold at least one entry.
		if( overlays == null ) {
			return;
		}

		// レイヤー設定
		for( int i = 0 ; i < overlays.Length ; i++ ) {
			AbstractOverlay overlay = overlays[ i ];
			if( overlay == null ) {
				continue;
			}
			
			overlay.gameObject.SetLayerRecursively( dispLayer );
		}

		// The mask and the depth counter use the first element's layer unless it equals the
		// LayerMask.GetMask("Default") value. A null first element leaves them on Game2D, even if
		// later elements are on another layer.
		int	maskLayer = (int)Def.OverlayLayer.Game2D;
		AbstractOverlay overlay0	= overlays[ 0 ];
		if( overlay0 != null ) {
			int defaultLayerMask = LayerMask.GetMask( "Default" );
			
			maskLayer = overlay0.gameObject.layer != defaultLayerMask ? overlay0.gameObject.layer : maskLayer;
			
		}

		// コールバック未指定の場合は、closeTouchMaskを確認して末尾から確認を行う
		if( maskCallback == null ) {
			foreach( AbstractOverlay overlay in overlays ) {
				IDialog temp = (overlay as IDialog);
				if( temp == null ) {
					continue;
				}
				if( temp.closeTouchMask == false ) {
					continue;
				}
				maskCallback = () => { temp.onClickClose(); };
				break;
			}
		}

		// MASKを作る
		ScreenMask mask = null;
		// A single mask is made for the whole array, and startDispOverlay pairs it with every
		// overlay. With attachMask false, mask stays null and nothing is paired.
		if( attachMask ) {
			mask = createScreenMask( alphaType, maskCallback, maskLayer );
		}

		// 描画深度の設定
		if( _currentDepth.ContainsKey( maskLayer ) == false ) {
			_currentDepth.Add( maskLayer, OVERLAY_DEPTH );
		}
		// Steps the counter past the mask's depth, or past the previous top when there is no mask,
		// so the first panel sits one above.
		++_currentDepth[ maskLayer ];

		foreach( AbstractOverlay overlay in overlays ) {
			if( overlay == null ) {
				continue;
			}
			// DepthがちゃんとUIPanelに対して適用されているかはこれ次第になるので大事です。
			overlay.uiPanels.AddRange( overlay.GetComponentsInChildren<UIPanel>() );
			Sys.assert( overlay.uiPanels.Count != 0, "UIPanel is null." );
			overlay.uiPanels.Sort( sortAscDepth );

			// Each panel takes the current counter value and the counter moves on. From 102,
			// panels with prefab depths 5 and 2 are sorted to 2 then 5 and become 102 and 103,
			// leaving the counter at 104 for the next overlay in the array.
			foreach( UIPanel panel in overlay.uiPanels ) {
				panel.depth = _currentDepth[ maskLayer ];
				++_currentDepth[ maskLayer ];
			}

			// Overlays are started in array order, so later entries draw above earlier ones.
			this.startDispOverlay( overlay, mask );
		}
	}

	/// <summary>
	/// Comparison for List.Sort that gives ascending depth order.
	/// </summary>
	private static int sortAscDepth(UIPanel a, UIPanel b) {
		return a.depth - b.depth;
	}

	private bool instantiateSystemOverlay<T>(
		string			prefabName,
		System.Action<T>	initProc
	) where T : AbstractOverlay {
		// Clones a preloaded system prefab and passes its T component to initProc synchronously,
		// then returns true. When no prefab is available for the name it returns false without
		// calling initProc. initProc receives null if the prefab has no T component.
		GameObject prefab	= this.getSystemOverlayPrefab( prefabName );
		if( prefab == null ) {
			return false;
		}
		GameObject		obj		= GameObject.Instantiate( prefab ) as GameObject;
		T				ovl		= obj.GetComponent<T>();
		
		initProc( ovl );
		return true;
	}

	private GameObject getSystemOverlayPrefab( string prefabName ) {
		// Only names loaded by initRoutine have handles. Any other name, or a null handle, gives
		// null.
		if( _systemOverlayHdls.ContainsKey( prefabName ) == false ) {
			return null;
		}
		IHandle hdl = _systemOverlayHdls[ prefabName ] as IHandle;
		if( hdl == null ) {
			return null;
		}
		return ResourceManager.getInstance().getResource<GameObject>( hdl );
	}

	#region Helper/Utility methods for loading overlay for future changes.
	private void createOverlay(
				PathDef.PACK_TYPE	pack,
				string			resourceName,
		List<IHandle>	dstHdls,
		System.Action<GameObject>	onCreated
	) {
		// Asynchronously loads "Overlay/" plus resourceName from the given pack, and when the load
		// callback receives a prefab, instantiates it and passes the clone to onCreated. A null
		// prefab ends the callback silently, so onCreated never runs.
		IHandle hdl = ResourceManager.getInstance().loadAsync<GameObject>(
			pack,
			"Overlay/" + resourceName,
			( prefab ) =>
			{
				if( prefab == null ) {
					return;
				}
				GameObject obj = GameObject.Instantiate( prefab ) as GameObject;
				Sys.assert( obj != null, "Cant create the object. \"" + resourceName + "\"." );

				if( onCreated != null ) {
					onCreated( obj );
				}
			},
			ResourceManager.IMPORTANCE.IMMEDIATE, NetworkRequest.PRIORITY.HIGH,
			false
		);
		// The handle is added to dstHdls at once, before the load has finished, so the caller owns
		// it and is the one to release it. Nothing in this path adds the clone to the display
		// stack.
		dstHdls.Add( hdl );
	}
	private void createDialog<T, U>(
				U param,
				PathDef.PACK_TYPE	pack,
				string			prefabName,
		List<IHandle>	dstHdls,
		System.Action<T>	onCreated
	)
		where T : AbstractDialog<U>
		where U : class, IDialogParam {
		// Loads the prefab, takes its T component, calls init(param) on it before anything else
		// sees it, and then passes it to onCreated. Every pack-specific helper below ends up here.
		this.createOverlay( 
			pack, prefabName, dstHdls,
			( go ) =>
			{
				Sys.assert( go != null, "failed createOverlay " + prefabName );
				T dlg = go.GetComponent<T>();
				Sys.assert( dlg != null, "failed GetComponent " + typeof(T) );

				dlg.init( param );

				if( onCreated != null ) {
					onCreated( dlg );
				}
			}
		);
	}
	private void createDialog<T, U, V>(
				U param,
				PathDef.PACK_TYPE	pack,
				string			prefabName,
		List<IHandle>	dstHdls,
		System.Action<V>	onCreated
	)
		where T : AbstractDialog<U>
		where U : class, IDialogParam
		where V : T {
		// For prefabs whose component is a subclass V of the dialog type T. The component is found
		// as T, since GetComponent also matches derived types, then cast to V, with an assert if
		// the cast fails. Example: createCommonDialogScrollview looks up CommonDialogSingleButton
		// and casts it to CommonDialogScrollview.
		this.createDialog<T, U>(
			param, pack, prefabName, dstHdls,
			( dlg ) =>
			{
				V v = dlg as V;
				Sys.assert( v != null, "failed cast "+typeof(T)+" -> "+typeof(V) );
				if( onCreated != null ) {
					onCreated( v );
				}
			}
		);
	}
	#endregion
	
	#region OverlayDialog Avatar
	public void createChangeAvatarCategoryDialog(
			     ChangeAvatarCategoryDialogParam		param, 
		List<IHandle>			dstHdls,
		System.Action<ChangeAvatarCategoryDialog>	onCreated
	) {
		// Avatar-area dialogs load from the SCENE_AVATARLEADERSKILLLIST pack, either through
		// createDialogAvatar or by calling createDialog with that pack directly.
		this.createDialogAvatar<ChangeAvatarCategoryDialog,ChangeAvatarCategoryDialogParam>(
			param, OverlayManager.CHANGE_AVATAR_CATEGORY_PREFAB, dstHdls, onCreated
		);
	}
	public void createAvatarZoomDialog(
			     AvatarZoomDialogParam		param, 
		List<IHandle>					dstHdls,
		System.Action<AvatarZoomDialog>	onCreated
	) {
		this.createDialog<AvatarZoomDialog, AvatarZoomDialogParam>(
			param, PathDef.PACK_TYPE.SCENE_AVATARLEADERSKILLLIST, OverlayManager.AVATAR_ZOOM_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	public void createAvatarFilterDialog(
		     CommonDialogSingleOrderSelectParam              param,
		List<IHandle>                                        dstHdls,
		System.Action<CommonDialogSingleOrderSelect>         onCreated
	) {
		// The three filter dialogs share the CommonDialogSingleOrderSelect component and param
		// type; only the prefab name differs.
		this.createDialog<CommonDialogSingleOrderSelect,CommonDialogSingleOrderSelectParam>(
			param, PathDef.PACK_TYPE.SCENE_AVATARLEADERSKILLLIST, OverlayManager.AVATAR_FILTER_DIALOG_SINGLE_ORDER_SELECT, dstHdls, onCreated
		);
	}

	public void createAvatarFilterClassDialog(
		CommonDialogSingleOrderSelectParam              param,
		List<IHandle>                                        dstHdls,
		System.Action<CommonDialogSingleOrderSelect>         onCreated
	) {
		this.createDialog<CommonDialogSingleOrderSelect,CommonDialogSingleOrderSelectParam>(
			param, PathDef.PACK_TYPE.SCENE_AVATARLEADERSKILLLIST, OverlayManager.AVATAR_FILTER_CLASS_DIALOG_SINGLE_ORDER_SELECT,
				dstHdls, onCreated
		);
	}

	public void createAvatarFilterGradeDialog(
		CommonDialogSingleOrderSelectParam              param,
		List<IHandle>                                        dstHdls,
		System.Action<CommonDialogSingleOrderSelect>         onCreated
	) {
		this.createDialog<CommonDialogSingleOrderSelect,CommonDialogSingleOrderSelectParam>(
			param, PathDef.PACK_TYPE.SCENE_AVATARLEADERSKILLLIST, OverlayManager.AVATAR_FILTER_GRADE_DIALOG_SINGLE_ORDER_SELECT,
				dstHdls, onCreated
		);
	}

	private void createDialogAvatar<T,U>(
				U		param,
				string	prefabName,

		List<IHandle>	dstHdls,
		System.Action<T>	onCreated
	)
		where T : AbstractDialog<U>
		where U : class, IDialogParam {
		// Fixes the pack to SCENE_AVATARLEADERSKILLLIST and forwards everything else unchanged.
		createDialog<T,U>(
			param, PathDef.PACK_TYPE.SCENE_AVATARLEADERSKILLLIST, prefabName, dstHdls,
			onCreated
		);
	}
	private void createDialogAvatar<T,U,V>(
				U		param,
				string	prefabName,

		List<IHandle>		dstHdls,
		System.Action<V>	onCreated
	)
		where T : AbstractDialog<U>
		where U : class, IDialogParam
		where V : T {
		// Three-type form of the avatar helper, for a component cast to the subclass V after
		// lookup as T.
		createDialog<T,U,V>(
			param, PathDef.PACK_TYPE.SCENE_AVATARLEADERSKILLLIST, prefabName, dstHdls,
			onCreated
		);
	}
	#endregion

	#region OverlayDialog Cockpit
	/// <summary>
	/// 少なさゲージの無駄遣い確認ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createCommonDialogDungeonCharge(
			     CommonDialogDungeonChargeParam param,
		List<IHandle>	dstHdls,
		System.Action<CommonDialogDungeonCharge> onCreated
	) {
		// The prefab's component is found as CommonDialogThreeButton, initialised with the param
		// through ICommonDialogThreeButtonParam, and then cast to CommonDialogDungeonCharge.
		// CommonDialogDungeonChargeParam must therefore be usable as that interface.
		this.createDialogCockpit<CommonDialogThreeButton, ICommonDialogThreeButtonParam, CommonDialogDungeonCharge>(
			param, OverlayManager.COMMON_DIALOG_DUNGEON_CHARGE_PREFAB, dstHdls, onCreated
		);
	}

	public void createTreasureBoxDialog(
	          TreasureBoxDialogParam            param,
	          List<IHandle>                     dstHdls,
	          System.Action<TreasureBoxDialog>  onCreated) {
		// Cockpit dialogs from here down to createPrizeDialog load from the SCENE_COCKPIT pack
		// through createDialogCockpit.
		this.createDialogCockpit<TreasureBoxDialog, TreasureBoxDialogParam>(
				param, OverlayManager.TREASURE_BOX_DIALOG_PREFAB, dstHdls, onCreated);
	}

	public void createMissionDialog(
	          MissionDialogParam                param,
	          List<IHandle>                     dstHdls,
	          System.Action<MissionDialog>      onCreated) {
		this.createDialogCockpit<MissionDialog, MissionDialogParam>(
				param, OverlayManager.MISSION_DIALOG_PREFAB, dstHdls, onCreated);
	}

	public void createMissionClearBonusDialog(
	          MissionClearBonusDialogParam           param,
	          List<IHandle>                          dstHdls,
	          System.Action<MissionClearBonusDialog> onCreated) {
		this.createDialogCockpit<MissionClearBonusDialog, MissionClearBonusDialogParam>(
				param, OverlayManager.MISSION_CLEAR_BONUS_PREFAB, dstHdls, onCreated);
	}

	public void createMissionClearBonusDialog(
	          MissionClearTopRankerDialogParam           param,
	          List<IHandle>                              dstHdls,
	          System.Action<MissionClearTopRankerDialog> onCreated) {
		// Overload of createMissionClearBonusDialog, chosen by the param type. This one loads the
		// top-ranker prefab with the MissionClearTopRankerDialog component.
		this.createDialogCockpit<MissionClearTopRankerDialog, MissionClearTopRankerDialogParam>(
				param, OverlayManager.MISSION_CLEAR_TOP_RANKER_PREFAB, dstHdls, onCreated);
	}

	public void createContinueDialog(
	          ContinueDialogParam               param,
	          List<IHandle>                     dstHdls,
	          System.Action<ContinueDialog>     onCreated) {
		this.createDialogCockpit<ContinueDialog, ContinueDialogParam>(
				param, OverlayManager.CONTINUE_DIALOG_PREFAB, dstHdls, onCreated);
	}

	public void createIconInfoDialog(
	          IconInfoDialogParam               param,
	          List<IHandle>                     dstHdls,
	          System.Action<IconInfoDialog>     onCreated) {
		this.createDialogCockpit<IconInfoDialog, IconInfoDialogParam>(
				param, OverlayManager.ICON_INFO_DIALOG_PREFAB, dstHdls, onCreated);
	}

	public void createPrizeConfirmDialog(
	          PrizeConfirmationDialogParam            param,
	          List<IHandle>                           dstHdls,
	          System.Action<PrizeConfirmationDialog>  onCreated) {
		this.createDialogCockpit<PrizeConfirmationDialog, PrizeConfirmationDialogParam>(
				param, OverlayManager.PRIZE_CONFIRM_DIALOG_PREFAB, dstHdls, onCreated);
	}

	public void createPrizeSelectionDialog(
	          PrizeSelectionDialogParam            param,
	          List<IHandle>                        dstHdls,
	          System.Action<PrizeSelectionDialog>  onCreated) {
		this.createDialogCockpit<PrizeSelectionDialog, PrizeSelectionDialogParam>(
				param, OverlayManager.PRIZE_SELECTION_DIALOG_PREFAB, dstHdls, onCreated);
	}

	public void createMonolithRoulette(
	          MonolithRouletteDialogParam      param,
	          List<IHandle>                    dstHdls,
	          System.Action<MonolithRoulette>  onCreated) {
		this.createDialogCockpit<MonolithRoulette, MonolithRouletteDialogParam>(
				param, OverlayManager.MONOLITF_ROULETE_PREFAB, dstHdls, onCreated);
	}

	public void createEnemyStatusDialog(
	          EnemyStatusDialogParam            param,
	          List<IHandle>                     dstHdls,
	          System.Action<EnemyStatusDialog>  onCreated) {
		this.createDialogCockpit<EnemyStatusDialog, EnemyStatusDialogParam>(
				param, OverlayManager.ENEMY_STATUS_DIALOG_PREFAB, dstHdls, onCreated);
	}

	public void createDungeonInfoDialog(
	          DungeonInformationDialogParam               param,
	          List<IHandle>                               dstHdls,
	          System.Action<DungeonInformationDialog>     onCreated) {
		this.createDialogCockpit<DungeonInformationDialog, DungeonInformationDialogParam>(
				param, OverlayManager.DUNGEON_INFO_DIOLOG_PREFAB, dstHdls, onCreated);
	}

	public void createRankersActionResultScrollviewDialog(
	          RankersActionResultScrollviewDialogParam            param,
	          List<IHandle>                                       dstHdls,
	          System.Action<RankersActionResultScrollviewDialog>  onCreated) {
		this.createDialogCockpit<RankersActionResultScrollviewDialog, RankersActionResultScrollviewDialogParam>(
				param, OverlayManager.RANKERS_ACTION_RESULT_SCROLLVIEW_DIALOG_PREFAB, dstHdls, onCreated);
	}

	public void createQuestionChoiceDialog(
	          QuestionChoiceDialogParam             param,
	          List<IHandle>                         dstHdls,
	          System.Action<QuestionChoiceDialog>   onCreated) {
		// Loads the prefab named by HERO_QUESTIONNAIRE_DIALOG_PREFAB and expects a
		// QuestionChoiceDialog component on it.
		this.createDialogCockpit<QuestionChoiceDialog, QuestionChoiceDialogParam>(
				param, OverlayManager.HERO_QUESTIONNAIRE_DIALOG_PREFAB, dstHdls, onCreated);
	}

	public void createHeroQuestionnaireResultDialog(
	          HeroQuestionnaireResultDialogParam               param,
	          List<IHandle>                                    dstHdls,
	          System.Action<HeroQuestionnaireResultDialog>     onCreated) {
		this.createDialogCockpit<HeroQuestionnaireResultDialog, HeroQuestionnaireResultDialogParam>(
				param, OverlayManager.HERO_QUESTIONNAIRE_RESULT_DIALOG_PREFAB, dstHdls, onCreated);
	}

	public void createHeroResultPrizeDialog(
	          HeroResultPrizeDialogParam            param,
	          List<IHandle>                         dstHdls,
	          System.Action<HeroResultPrizeDialog>  onCreated) {
		this.createDialogCockpit<HeroResultPrizeDialog, HeroResultPrizeDialogParam>(
				param, OverlayManager.HERO_RESULT_PRIZE_DIALOG_PREFAB, dstHdls, onCreated);
	}

	public void createHeroResultPrizeWatchDialog(
	          HeroResultPrizeWacthDialogParam            param,
	          List<IHandle>                              dstHdls,
	          System.Action<HeroResultPrizeWacthDialog>  onCreated) {
		this.createDialogCockpit<HeroResultPrizeWacthDialog, HeroResultPrizeWacthDialogParam>(
				param, OverlayManager.HERO_RESULT_WATCH_PRIZE_DIALOG_PREFAB, dstHdls, onCreated);
	}

	public void createReloadCategorySelectDialog(
	          ReloadCategorySelectDialogParam               param,
	          List<IHandle>                                 dstHdls,
	          System.Action<ReloadCategorySelectDialog>     onCreated) {
		this.createDialogCockpit<ReloadCategorySelectDialog, ReloadCategorySelectDialogParam>(
				param, OverlayManager.RELOAD_CATEGORY_SELECT_DIALOG_PREFAB, dstHdls, onCreated);
	}

	public void createTempItemDialog(
	          TempItemDialogParam               param,
	          List<IHandle>                     dstHdls,
	          System.Action<TempItemDialog>     onCreated) {
		this.createDialogCockpit<TempItemDialog, TempItemDialogParam>(
				param, OverlayManager.TEMP_ITEM_DIALOG_PREFAB, dstHdls, onCreated);
	}

	public void createConditionDialog(
	          ConditionDialogParam               param,
	          List<IHandle>                      dstHdls,
	          System.Action<ConditionDialog>     onCreated) {
		this.createDialogCockpit<ConditionDialog, ConditionDialogParam>(
				param, OverlayManager.CONDITION_DIALOG_PREFAB, dstHdls, onCreated);
	}

	public void createDungeonResultRankingDialog(
	          DungeonResultRankingDialogParam               param,
	          List<IHandle>                                 dstHdls,
	          System.Action<DungeonResultRankingDialog>     onCreated) {
		this.createDialogCockpit<DungeonResultRankingDialog, DungeonResultRankingDialogParam>(
				param, OverlayManager.DUNGEON_RESULT_RANKING_DIALOG_PREFAB, dstHdls, onCreated);
	}

	public void createPrizeDialog(
	          PrizeDialogParam               			param,
	          List<IHandle>                     		dstHdls,
	          System.Action<PrizeDialog>     			onCreated) {
		this.createDialogCockpit<PrizeDialog, PrizeDialogParam>(
				param, OverlayManager.PRIZE_DIALOG_PREFAB, dstHdls, onCreated);
	}

	private void createDialogCockpit<T,U>(
	                  U param,
	                  string prefabName,

	                  List<IHandle> dstHdls,
	                  System.Action<T> onCreated)
		where T : AbstractDialog<U>
		where U : class, IDialogParam {
		// Fixes the pack to SCENE_COCKPIT and forwards everything else unchanged.
		this.createDialog<T,U>(
				param, PathDef.PACK_TYPE.SCENE_COCKPIT, prefabName, dstHdls,
				onCreated);
	}
	private void createDialogCockpit<T,U,V>(
	                  U param,
	                  string prefabName,

	                  List<IHandle> dstHdls,
	                  System.Action<V> onCreated)
		where T : AbstractDialog<U>
		where U : class, IDialogParam
		where V : T {
		this.createDialog<T,U,V>(
				param, PathDef.PACK_TYPE.SCENE_COCKPIT, prefabName, dstHdls,
				onCreated);
	}
	#endregion
	
	#region OverlayDialog Common
	/// <summary>
	/// ボタン１つの共通ダイアログ
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createCommonDialogSingleButton(
			     ICommonDialogSingleButtonParam param,
		List<IHandle>				dstHdls,
		System.Action<CommonDialogSingleButton>	onCreated
	) {
		// Common dialogs load from the APP_COMMON pack through createDialogCommonUI.
		this.createDialogCommonUI<CommonDialogSingleButton, ICommonDialogSingleButtonParam>(
			param, OverlayManager.COMMON_DIALOG_SINGLE_BUTTON_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// ボタン2つの共通ダイアログ
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createCommonDialogDoubleButton(
			     ICommonDialogDoubleButtonParam param,
		List<IHandle>				dstHdls,
		System.Action<CommonDialogDoubleButton>	onCreated
	) {
		this.createDialogCommonUI<CommonDialogDoubleButton, ICommonDialogDoubleButtonParam>(
			param, OverlayManager.COMMON_DIALOG_DOUBLE_BUTTON_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// ボタン3つの共通ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createCommonDialogThreeButton(
			     ICommonDialogThreeButtonParam	param,
		List<IHandle>				dstHdls,
		System.Action<CommonDialogThreeButton>	onCreated
	) {
		this.createDialogCommonUI<CommonDialogThreeButton, ICommonDialogThreeButtonParam>(
			param, OverlayManager.COMMON_DIALOG_THREE_BUTTON_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// スクロールビューを含んだ、ボタン一つの共通ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createCommonDialogScrollview(
			     ICommonDialogScrollviewParam param,
		List<IHandle>							dstHdls,
		System.Action<CommonDialogScrollview>	onCreated
	) { // NOTE: DialogScrollview extends DialogSingleButton
		// The param must also fit ICommonDialogSingleButtonParam, because init is called through
		// the single-button type before the cast.
		this.createDialogCommonUI<CommonDialogSingleButton, ICommonDialogSingleButtonParam, CommonDialogScrollview>(
			param, OverlayManager.COMMON_DIALOG_SCROLLVIEW_PREFAB, dstHdls, onCreated
		);
	}
	
	/// <summary>
	/// スクロールビューを含んだ、ボタン2つの共通ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createCommonDialogScrollviewDoubleButton(
										ICommonDialogScrollviewDoubleButtonParam param,
		List<IHandle>					dstHdls,
		System.Action<CommonDialogScrollViewDoubleButton>	onCreated
	) {
		// Looked up as CommonDialogDoubleButton, initialised with the param as a double-button
		// param, then cast to CommonDialogScrollViewDoubleButton.
		this.createDialogCommonUI<CommonDialogDoubleButton, ICommonDialogDoubleButtonParam, CommonDialogScrollViewDoubleButton>(
			param, OverlayManager.COMMON_DIALOG_SCROLLVIEW_DOUBLE_BUTTON_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// 任意の要素を単一で選択するダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createCommonDialogSingleOrderSelect(
		     CommonDialogSingleOrderSelectParam              param,
		List<IHandle>                                        dstHdls,
		System.Action<CommonDialogSingleOrderSelect>         onCreated
	) {
		this.createDialogCommonUI<CommonDialogSingleOrderSelect,CommonDialogSingleOrderSelectParam>(
			param, OverlayManager.COMMON_DIALOG_SINGLE_ORDER_SELECT_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// 任意の要素を２つ選択するダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createCommonDialogDoubleOrderSelect(
		     CommonDialogDoubleOrderSelectParam              param,
		List<IHandle>                                        dstHdls,
		System.Action<CommonDialogDoubleOrderSelect>         onCreated
	) {
		this.createDialogCommonUI<CommonDialogDoubleOrderSelect,CommonDialogDoubleOrderSelectParam>(
			param, OverlayManager.COMMON_DIALOG_DOUBLE_ORDER_SELECT_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// 任意の要素を３つ選択するダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createCommonDialogTripleOrderSelect(
		     CommonDialogTripleOrderSelectParam              param,
		List<IHandle>                                        dstHdls,
		System.Action<CommonDialogTripleOrderSelect>         onCreated
	) {
		this.createDialogCommonUI<CommonDialogTripleOrderSelect,CommonDialogTripleOrderSelectParam>(
			param, OverlayManager.COMMON_DIALOG_TRIPLE_ORDER_SELECT_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// キャラクターLvとHpを表示するダイアログを水平に２つ並べた
	/// ２ボタンの共通ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createCommonDialogCharacterHpDoubleButton(
			     ICommonDialogDoubleButtonParam	param,
		List<IHandle>							dstHdls,
		System.Action<CommonDialogCharacterHpDoubleButton>	onCreated
	) {
		// Takes the plain double-button param interface; the HP display lives in the prefab's own
		// component.
		this.createDialogCommonUI<CommonDialogCharacterHpDoubleButton, ICommonDialogDoubleButtonParam>(
			param, OverlayManager.COMMON_DIALOG_CHARACTER_HP_DOUBLE_BUTTON_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// ウェブピュー付き、2ボタンの共通ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createCommonDialogWebView(
			     CommonDialogWebViewParam	param,
		List<IHandle>					dstHdls,
		System.Action<CommonDialogWebView>	onCreated
	) {
		this.createDialogCommonUI<CommonDialogWebView, CommonDialogWebViewParam>(
			param, OverlayManager.COMMON_DIALOG_WEB_VIEW_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// アイテム説明ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createTreasureInfoDialog(
			     TreasureInfoDialogParam	param,
		List<IHandle>					dstHdls,
		System.Action<TreasureInfoDialog>	onCreated
	) {
		this.createDialogCommonUI<TreasureInfoDialog, TreasureInfoDialogParam>(
			param, OverlayManager.TREASURE_INFO_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// アイテム取得ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createTreasureGetDialog(
			     ITreasureGetDialogParam	param,
		List<IHandle>					dstHdls,
		System.Action<TreasureGetDialog>	onCreated
	) {
		// Looked up as CommonDialogSingleButton, initialised with the ITreasureGetDialogParam as a
		// single-button param, then cast to TreasureGetDialog.
		this.createDialogCommonUI<CommonDialogSingleButton, ICommonDialogSingleButtonParam, TreasureGetDialog>(
			param, OverlayManager.TREASURE_GET_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// 発見アイテム取得ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createFoundTreasureGetDialog(
			     IFoundTreasureGetDialogParam	param,
		List<IHandle>					dstHdls,
		System.Action<FoundTreasureGetDialog>	onCreated
	) {
		// Same single-button lookup and cast as the treasure-get dialog, using the found-treasure
		// prefab and FoundTreasureGetDialog.
		this.createDialogCommonUI<CommonDialogSingleButton, ICommonDialogSingleButtonParam, FoundTreasureGetDialog>(
			param, OverlayManager.FOUND_TREASURE_GET_DIALOG_PREFAB, dstHdls, onCreated
		);
	}
	
	/// <summary>
	/// テキストフィールド付き共通ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createInputDialog(
			     InputDialogParam	param,
		List<IHandle>				dstHdls,
		System.Action<InputDialog>	onCreated
	) {
		this.createDialogCommonUI<InputDialog, InputDialogParam>(
			param, OverlayManager.INPUT_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// マスターカード情報ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createMasterCardInfoDialog(
			     MasterCardInfoDialogParam	param,
		List<IHandle>				dstHdls,
		System.Action<MasterCardInfoDialog>	onCreated
	) {
		this.createDialogCommonUI<MasterCardInfoDialog, MasterCardInfoDialogParam>(
			param, OverlayManager.MASTER_CARD_INFO_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// カード情報ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createCardInfoDialog(
			     CardInfoDialogParam	param,
		List<IHandle>				dstHdls,
		System.Action<CardInfoDialog>	onCreated
	) {
		this.createDialogCommonUI<CardInfoDialog, CardInfoDialogParam>(
			param, OverlayManager.CARD_INFO_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// ランキングダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createRankingDialog(
			     RankingDialogParam	param,
		List<IHandle>				dstHdls,
		System.Action<RankingDialog>	onCreated
	) {
		this.createDialogCommonUI<RankingDialog, RankingDialogParam>(
			param, OverlayManager.RANKING_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// ゲームおすすめの共通ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createRecommendDialog(
			     CommonDialogRecommendParam	param,
		List<IHandle>					dstHdls,
		System.Action<CommonDialogRecommend>	onCreated
	) {
		this.createDialogCommonUI<CommonDialogRecommend, CommonDialogRecommendParam>(
			param, OverlayManager.RECOMMEND_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// ランキング上昇条件ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createRankingPointUpConditionDialog(
			     RankingPointUpConditionDialogParam	param,
		List<IHandle>					dstHdls,
		System.Action<RankingPointUpConditionDialog>	onCreated
	) {
		this.createDialogCommonUI<RankingPointUpConditionDialog, RankingPointUpConditionDialogParam>(
			param, OverlayManager.RANKING_POINT_UP_CONDITION_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// カード売却ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">OnCreated.</param>
	public void createCardSaleDialog(
		     CardSaleDialogParam		param,
		List<IHandle>					dstHdls,
		System.Action<CardSaleDialog>	onCreated
	) {
		this.createDialogCommonUI<CardSaleDialog, CardSaleDialogParam>(
			param, OverlayManager.CARD_SALE_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// アイテム情報ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">OnCreated.</param>
	public void createItemDialog(
		     ItemDialogParam		param,
		List<IHandle>				dstHdls,
		System.Action<ItemDialog>	onCreated
	) {
		this.createDialogCommonUI<ItemDialog, ItemDialogParam>(
			param, OverlayManager.ITEM_DIALOG_PREFAB, dstHdls, onCreated
		);
	}
	
	/// <summary>
	/// 基本情報ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">OnCreated.</param>
	public void createInfoDialog(
		     CockpitInfoDialogParam		param,
		List<IHandle>					dstHdls,
		System.Action<CockpitInfoDialog>	onCreated
	) {
		this.createDialogCommonUI<CockpitInfoDialog, CockpitInfoDialogParam>(
			param, OverlayManager.INFO_DIALOG_PREFAB, dstHdls, onCreated
		);
	}
	
	/// <summary>
	/// ヘルプダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">OnCreated.</param>
	public void createHelpDialog(
		     HelpDialogParam		param,
		List<IHandle>				dstHdls,
		System.Action<HelpDialog>	onCreated
	) {
		this.createDialogCommonUI<HelpDialog, HelpDialogParam>(
			param, OverlayManager.HELP_DIALOG_PREFAB, dstHdls, onCreated
		);
	}
	
	public void createShopDialog(
			     ShopDialogParam		param,
		List<IHandle>				dstHdls,
		System.Action<ShopDialog>	onCreated
	) {
		this.createDialogCommonUI<ShopDialog, ShopDialogParam>(
			param, OverlayManager.SHOP_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	public void createShopBuyNonBillingDialog(
			     ShopBuyNonBillingDialogParam		param,
		List<IHandle>				dstHdls,
		System.Action<ShopBuyNonBillingDialog>	onCreated
	) {
		this.createDialogCommonUI<ShopBuyNonBillingDialog, ShopBuyNonBillingDialogParam>(
			param, OverlayManager.SHOP_BUY_NON_BILLING_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	public void createLostPopupDialog(
			     LostArchiveDialogPopupParam		param,
		List<IHandle>				dstHdls,
		System.Action<LostArchiveDialogPopup>	onCreated
	) {
		this.createDialogCommonUI<LostArchiveDialogPopup, LostArchiveDialogPopupParam>(
			param, OverlayManager.LOST_POPUP_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	public void createShopBuyBillingDialog(
			     ShopBuyBillingDialogParam		param,
		List<IHandle>				dstHdls,
		System.Action<ShopBuyBillingDialog>	onCreated
	) {
		this.createDialogCommonUI<ShopBuyBillingDialog, ShopBuyBillingDialogParam>(
			param, OverlayManager.SHOP_BUY_BILLING_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	public void createNoticeDialog(
			NoticeDetailDialogParam param,
			List<IHandle> dstHdls,
			System.Action<NoticeDetailDialog> onCreated
	) {
		this.createDialogCommonUI<NoticeDetailDialog, NoticeDetailDialogParam>(
			param, OverlayManager.NOTICE_DETAIL_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// 年齢入力ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createShopAgeInputDialog(
		     ShopAgeInputDialogParam		param,
		List<IHandle>				dstHdls,
		System.Action<ShopAgeInputDialog>	onCreated
	) {
		this.createDialogCommonUI<ShopAgeInputDialog, ShopAgeInputDialogParam>(
			param, OverlayManager.SHOP_AGE_INPUT_DIALOG_PREFAB, dstHdls, onCreated
		);
	}
	
	/// <summary>
	/// 年齢確認ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createShopAgeConfirmDialog(
		     ShopAgeConfirmDialogParam		param,
		List<IHandle>				dstHdls,
		System.Action<ShopAgeConfirmDialog>	onCreated
	) {
		this.createDialogCommonUI<ShopAgeConfirmDialog, ShopAgeConfirmDialogParam>(
			param, OverlayManager.SHOP_AGE_CONFIRM_DIALOG_PREFAB, dstHdls, onCreated
		);
	}
	
	/// <summary>
	/// 通信表示ダイアログを生成 click入力不可
	/// </summary>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createCommonDialogConnectingSmall(
		List<IHandle>					dstHdls,
		System.Action<CommonConnectingDisplay>	onCreated
	) {
		// Goes through createOverlayCommonUI, which calls no init. The component goes to onCreated
		// without an assert, so it is null if the prefab lacks it.
		this.createOverlayCommonUI(
			OverlayManager.COMMON_DIALOG_CONNECTING_SMALL_PREFAB, dstHdls,
			( go ) => {
				CommonConnectingDisplay dlg = go.GetComponent<CommonConnectingDisplay>();
				if( onCreated != null ) {
					onCreated( dlg );
				}
			}
		);
	}
	
	/// <summary>
	/// アイテム説明(簡易)ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createTreasureSimpleDispDialog(
			     TreasureSimpleDispDialogParam	param,
		List<IHandle>					dstHdls,
		System.Action<TreasureSimpleDispDialog>	onCreated
	) {
		this.createDialogCommonUI<TreasureSimpleDispDialog, TreasureSimpleDispDialogParam>(
			param, OverlayManager.TREASURE_SIMPLE_DISP_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// 画像表示(簡易)ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createImageSimpleDispDialog(
			     ImageSimpleDispDialogParam	param,
		List<IHandle>					dstHdls,
		System.Action<ImageSimpleDispDialog>	onCreated
	) {
		this.createDialogCommonUI<ImageSimpleDispDialog, ImageSimpleDispDialogParam>(
			param, OverlayManager.IMAGE_SIMPLE_DISP_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// シリアルコード入力ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createSerialCodeInputDialog(
		     InputDialogParam	param,
		List<IHandle>				dstHdls,
		System.Action<SerialCodeInputDialog>	onCreated
	) {
		// Reuses InputDialogParam, so the prefab's component must derive from AbstractDialog of
		// that param type.
		this.createDialogCommonUI<SerialCodeInputDialog, InputDialogParam>(
			param, OverlayManager.SERIAL_CODE_INPUT_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// コンフィグダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createConfigDialog(
		     ConfigDialogParam	param,
		List<IHandle>				dstHdls,
		System.Action<ConfigDialog>	onCreated
	) {
		this.createDialogCommonUI<ConfigDialog, ConfigDialogParam>(
			param, OverlayManager.CONFIG_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// 確定取得実行ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createBillingStoneConfirmDialog(
		     BillingStoneConfirmDialogParam	param,
		List<IHandle>				dstHdls,
		System.Action<BillingStoneConfirmDialog>	onCreated
	) {
		this.createDialogCommonUI<BillingStoneConfirmDialog, BillingStoneConfirmDialogParam>(
			param, OverlayManager.BILLING_STONE_CONFIRM_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// 共通ロード表示を生成 click入力不可
	/// </summary>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createCommonDialogLoadingSmall(
		CommonDialogLoadingSmallParam param,
		List<IHandle> dstHdls,
		System.Action<CommonDialogLoadingSmall> onCreated
	) {

		// Creates a separate loading display from the common pack. It is not the preloaded system
		// indicator, so isDispSystemLoading does not see it.
		this.createDialogCommonUI<CommonDialogLoadingSmall, CommonDialogLoadingSmallParam>(
			param,
			OverlayManager.COMMON_DIALOG_LOADING_SMALL_PREFAB,
			dstHdls,
			onCreated
		);

	}

	/// <summary>
	/// アカウント引継ぎダイアログを生成 
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createAccountInviteCodeConfirmDialog(
			AccountInviteCodeConfirmDialogParam		param,
		List<IHandle>									dstHdls,
		System.Action<AccountInviteCodeConfirmDialog>	onCreated
	) {
		this.createDialogCommonUI<AccountInviteCodeConfirmDialog, AccountInviteCodeConfirmDialogParam>(
			param, OverlayManager.ACCOUNT_INVITE_CODE_CONFIRM_DIALOG_PREFAB, dstHdls, onCreated
		);
	}
	
	/// <summary>
	/// お知らせ表示を生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createNoticeListDialog(
			NoticeListDialogParam param,
			List<IHandle> dstHdls,
			System.Action<NoticeListDialog> onCreated
	) {
		this.createDialogCommonUI<NoticeListDialog, NoticeListDialogParam>(
			param, OverlayManager.NOTICE_LIST_DIALOG_PREFAB, dstHdls, onCreated
		);
	}


	public void createCharacterSelectDialog(
			CharacterSelectDialogParam param,
			List<IHandle> dstHdls,
			System.Action<CharacterSelectDialog> onCreated
	) {
		this.createDialogCommonUI<CharacterSelectDialog, CharacterSelectDialogParam>(
			param, OverlayManager.CHARACTER_SELECT_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// ミニメッセージ表示ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createCommonDialogMiniMessage(
			     CommonDialogMiniMessageParam	  param,
		List<IHandle>					dstHdls,
		System.Action<CommonDialogMiniMessage>	onCreated
	) {
		this.createDialogCommonUI<CommonDialogMiniMessage, CommonDialogMiniMessageParam>(
			param, OverlayManager.COMMON_DIALOG_MINI_MASSAGE_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// タッチスクリーンを生成
	/// </summary>
	/// <param name="touchedCallback">Action on touched.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createTouchScreen(
		                           System.Action            touchedCallback,
		List<IHandle>              dstHdls,
		System.Action<TouchScreen> onCreated
	) {
		// Takes no param object. The touch callback is set on the component before onCreated runs.
		this.createOverlayCommonUI(
			OverlayManager.TOUCH_SCREEN_PREFAB, dstHdls,
			( go ) => {
				TouchScreen dlg = go.GetComponent<TouchScreen>();
				Sys.assert( dlg != null, "failed GetComponent TouchScreen" );

				dlg.touchedCallback = touchedCallback;

				if( onCreated != null ) {
					onCreated( dlg );
				}
			}
		);
	}

	/// <summary>
	/// メッセージ表示ウィンドウを生成
	/// </summary>
	/// <param name="dstHdls">dstHdls</param>
	/// <param name="onCreated">action.</param>
	public void createMessageWindow(
		                           IMessageWindowParam       param,
		List<IHandle>              dstHdls,
		System.Action<MessageWindow> onCreated
		) {
		// MessageWindow receives its param by field assignment, not init, because this path skips
		// createDialog.
		this.createOverlayCommonUI (
			OverlayManager.MESSAGE_WINDOW_PREFAB, dstHdls,
			( go ) => {
				MessageWindow dlg = go.GetComponent<MessageWindow> ();
				Sys.assert (dlg != null, "failed GetComponent MessageWindow");

				dlg.param = param;

				if( onCreated != null ) {
					onCreated( dlg );
				}
			}
		);
	}

	/// <summary>
	/// チュートリアルメッセージ表示ウィンドウを生成
	/// </summary>
	/// <param name="dstHdls">dstHdls</param>
	/// <param name="onCreated">action.</param>
	public void createTutorialMessageWindow(
		TutorialMessageWindowParam       	param,
		List<IHandle>              			dstHdls,
		System.Action<TutorialMessageWindow> onCreated
		) {
		// Same field-assignment path as createMessageWindow, for the tutorial window.
		this.createOverlayCommonUI (
			OverlayManager.TUTORIAL_MESSAGE_WINDOW_PREFAB, dstHdls,
			( go ) => {
			TutorialMessageWindow dlg = go.GetComponent<TutorialMessageWindow> ();
				Sys.assert (dlg != null, "faield GetComponent TutorialMessageWindow");

				dlg.param = param;

				if( onCreated != null ) {
					onCreated( dlg );
				}
			}
		);
	}

	#region Helper/Utility methods for loading overlay for future changes.
	private void createOverlayCommonUI(
				             string			resourceName,
		List<IHandle>	dstHdls,
		System.Action<GameObject>	onCreated
	) {
		// Path for a plain GameObject from APP_COMMON, with no component lookup and no init.
		this.createOverlay( PathDef.PACK_TYPE.APP_COMMON, resourceName, dstHdls, onCreated );
	}
	private void createDialogCommonUI<T,U>(
				U param,
				string	prefabName,

		List<IHandle>	dstHdls,
		System.Action<T>	onCreated
	)
		where T : AbstractDialog<U>
		where U : class, IDialogParam {
		// Fixes the pack to APP_COMMON and forwards everything else unchanged.
		this.createDialog<T, U>(
			param, PathDef.PACK_TYPE.APP_COMMON, prefabName, dstHdls,
			onCreated
		);
	}
	private void createDialogCommonUI<T,U,V>(
				U		param,
				string	prefabName,

		List<IHandle>		dstHdls,
		System.Action<V>	onCreated
	)
		where T : AbstractDialog<U>
		where U : class, IDialogParam
		where V : T {
		this.createDialog<T,U,V>(
			param, PathDef.PACK_TYPE.APP_COMMON, prefabName, dstHdls,
			onCreated
		);
	}
	#endregion
	#endregion
	
	#region OverlayDialog Deck
	/// <summary>
	/// デッキ選択ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createDeckSelectDialog(
		     DeckSelectDialogParam	param,
		List<IHandle>				dstHdls,
		System.Action<DeckSelectDialog>	onCreated
	) {
		// Deck dialogs load from the SCENE_DECK pack through createDialogDeckEdit.
		this.createDialogDeckEdit<DeckSelectDialog, DeckSelectDialogParam>(
			param, OverlayManager.DECK_SELECT_DIALOG_PREFAB, dstHdls, onCreated
		);
	}
	
	private void createDialogDeckEdit<T,U>(
	                  U param,
	                  string prefabName,

	                  List<IHandle> dstHdls,
	                  System.Action<T> onCreated)
		where T : AbstractDialog<U>
		where U : class, IDialogParam {
		this.createDialog<T,U>(
			param, PathDef.PACK_TYPE.SCENE_DECK, prefabName, dstHdls,
			onCreated
		);
	}
	private void createDialogDeckEdit<T,U,V>(
	                  U param,
	                  string prefabName,

	                  List<IHandle> dstHdls,
	                  System.Action<V> onCreated)
		where T : AbstractDialog<U>
		where U : class, IDialogParam
		where V : T {
		this.createDialog<T,U,V>(
			param, PathDef.PACK_TYPE.SCENE_DECK, prefabName, dstHdls,
			onCreated
		);
	}
	#endregion
	
	#region OverlayDialog LostArchive
	/// <summary>
	/// 敵を詳細を生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createLostDialogEnemy(
		     LostArchiveDialogEnemyParam	param,
		List<IHandle>				dstHdls,
		System.Action<LostArchiveDialogEnemy>	onCreated
	) {
		// LostArchive dialogs load from the SCENE_LOST pack through createDialogLostArchive.
		this.createDialogLostArchive<LostArchiveDialogEnemy, LostArchiveDialogEnemyParam>(
			param, OverlayManager.LOST_DIALOG_ENEMY_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// ロスト探索のカード入手演出を生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createLostGetCardDialog(
		     LostArchiveGetCardParam		param,
		List<IHandle>				dstHdls,
		System.Action<LostArchiveGetCard>	onCreated
	) {
		this.createDialogLostArchive<LostArchiveGetCard, LostArchiveGetCardParam>(
			param, OverlayManager.LOST_GET_CARD_PREFAB, dstHdls, onCreated
		);
	}
	
	#region Helper/Utility method
	private void createDialogLostArchive<T,U>(
				U			param,
				string	prefabName,

		List<IHandle>	dstHdls,
		System.Action<T>	onCreated
	)
		where T : AbstractDialog<U>
		where U : class, IDialogParam {
		this.createDialog<T, U>(
			param, PathDef.PACK_TYPE.SCENE_LOST, prefabName, dstHdls, onCreated
		);
	}
	
	private void createDialogLostArchive<T,U,V>(
				U			param,
				string	prefabName,

		List<IHandle>		dstHdls,
		System.Action<V>	onCreated
	)
		where T : AbstractDialog<U>
		where U : class, IDialogParam
		where V : T {
		this.createDialog<T, U, V>(
			param, PathDef.PACK_TYPE.SCENE_LOST, prefabName, dstHdls, onCreated
		);
	}
	#endregion
	#endregion
	
	#region OverlayDialog Rankers / Union
	#region Friends
	public void createFriendListDialog( FriendListDialogParam param, List<IHandle> dstHdls, System.Action<FriendListDialog> onCreated ) {
		// Friend and rival dialogs load from the SCENE_UNION_WARS pack through
		// createDialogRankersUnionBase.
		this.createDialogRankersUnionBase<FriendListDialog, FriendListDialogParam>( param, OverlayManager.FRIEND_LIST_DIALOG_PREFAB, dstHdls, onCreated );
	}

	public void createFriendDetailDialog( FriendDetailDialogParam param, List<IHandle> dstHdls, System.Action<FriendDetailDialog> onCreated ) {
		this.createDialogRankersUnionBase<FriendDetailDialog, FriendDetailDialogParam>( param, OverlayManager.FRIEND_DETAIL_DIALOG_PREFAB, dstHdls, onCreated );
	}
	#endregion

	#region Rivals
	public void createRivalDetailDialog( RivalDetailDialogParam param, List<IHandle> dstHdls, System.Action<RivalDetailDialog> onCreated ) {
		this.createDialogRankersUnionBase<RivalDetailDialog, RivalDetailDialogParam>(
			param, OverlayManager.RIVAL_DETAIL_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	public void createRestDialog( RestDialogParam param, List<IHandle> dstHdls, System.Action<RestDialog> onCreated ) {
		// RestDialog is found as CommonDialogDoubleButton, initialised with the param as a
		// double-button param, then cast to RestDialog.
		this.createDialogRankersUnionBase<CommonDialogDoubleButton,ICommonDialogDoubleButtonParam, RestDialog>(
			param, OverlayManager.REST_DIALOG_PREFAB, dstHdls, onCreated
		);
	}
	#endregion
	
	#region Helper/Utility methods
	private void createDialogRankersUnionBase<T,U>(
				U			param,
				string	prefabName,

		List<IHandle>	dstHdls,
		System.Action<T>	onCreated
	)
		where T : AbstractDialog<U>
		where U : class, IDialogParam {
		this.createDialog<T, U>(
			param, PathDef.PACK_TYPE.SCENE_UNION_WARS, prefabName, dstHdls, onCreated
		);
	}
	
	private void createDialogRankersUnionBase<T,U,V>(
				U			param,
				string	prefabName,

		List<IHandle>		dstHdls,
		System.Action<V>	onCreated
	)
		where T : AbstractDialog<U>
		where U : class, IDialogParam
		where V : T {
		this.createDialog<T, U, V>(
			param, PathDef.PACK_TYPE.SCENE_UNION_WARS, prefabName, dstHdls, onCreated
		);
	}
	#endregion
	#endregion
	
	#region OverlayDialog RankingBoard
	/// <summary>
	/// マスタされたときの演出で確認ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createGetMasterMedalConfirmDialog(
		     GetMasterMedalConfirmDialogParam	param,
		List<IHandle>					dstHdls,
		System.Action<GetMasterMedalConfirmDialog>	onCreated
	) {
		// Loads from the SCENE_RANKINGBOARD pack. The component is looked up as
		// CommonDialogDoubleButton and cast to GetMasterMedalConfirmDialog.
		this.createDialogRankingBoard<CommonDialogDoubleButton, ICommonDialogDoubleButtonParam, GetMasterMedalConfirmDialog>(
			param, OverlayManager.GET_MASTER_MEDAL_CONFIRM_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// 独自のダイアログの生成先を ランキング開催の BG を含むプレファブに変更
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="prefabName">Prefab name.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	private void createDialogRankingBoard<T,U>(
				U			param,
				string	prefabName,

		List<IHandle>	dstHdls,
		System.Action<T>	onCreated
	)
		where T : AbstractDialog<U>
		where U : class, IDialogParam {
		this.createDialog<T, U>(
			param, PathDef.PACK_TYPE.SCENE_RANKINGBOARD, prefabName, dstHdls, onCreated
		);
	}
	
	private void createDialogRankingBoard<T,U,V>(
				U			param,
				string	prefabName,

		List<IHandle>		dstHdls,
		System.Action<V>	onCreated
	)
		where T : AbstractDialog<U>
		where U : class, IDialogParam
		where V : T {
		this.createDialog<T,U,V>(
			param, PathDef.PACK_TYPE.SCENE_RANKINGBOARD, prefabName, dstHdls, onCreated
		);
	}
	#endregion
	
	#region OverlayDialog WorldMap
	/// <summary>
	/// おくりものボックスダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createGiftBoxDialog(
		     GiftBoxDialogParam	param,
		List<IHandle>			dstHdls,
		System.Action<GiftBoxDialog>	onCreated
	) {
		// World-map dialogs from here to the end load from the SCENE_WORLDMAP pack through
		// createDialogWorldMap.
		this.createDialogWorldMap<GiftBoxDialog, GiftBoxDialogParam>(
			param, OverlayManager.GIFT_BOX_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// ダンジョン再挑戦ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createDungeonReChallengeDialog(
		     DungeonReChallengeDialogParam	param,
		List<IHandle>				dstHdls,
		System.Action<DungeonReChallengeDialog>	onCreated
	) {
		this.createDialogWorldMap<DungeonReChallengeDialog, DungeonReChallengeDialogParam>(
			param, OverlayManager.DUNGEON_RE_CHALLENGE_PREFAB, dstHdls, onCreated
		);
	}

	public void createSelectGetAvatarDialog(
		     SelectGetAvatarDialogParam	param,

		List<IHandle>				dstHdls,
		System.Action<SelectGetAvatarDialog>	onCreated
	) {
		this.createDialogWorldMap<SelectGetAvatarDialog, SelectGetAvatarDialogParam>(
			param, OverlayManager.SELECT_GET_AVATAR_DIALOG_PREFAB, dstHdls, onCreated
		);
	}
	
	public void createSelectGetAvatarConfirmDialog(
		     SelectGetAvatarConfirmDialogParam	param,

		List<IHandle>				dstHdls,
		System.Action<SelectGetAvatarConfirmDialog>	onCreated
	) {
		this.createDialogWorldMap<SelectGetAvatarConfirmDialog, SelectGetAvatarConfirmDialogParam>(
			param, OverlayManager.SELECT_GET_AVATAR_CONFIRM_DIALOG_PREFAB, dstHdls, onCreated
		);
	}
	
	public void createSelectGetAvatarLastConfirmDialog(
		     SelectGetAvatarLastConfirmDialogParam	param,

		List<IHandle>				dstHdls,
		System.Action<SelectGetAvatarLastConfirmDialog>	onCreated
	) {
		this.createDialogWorldMap<SelectGetAvatarLastConfirmDialog, SelectGetAvatarLastConfirmDialogParam>(
			param, OverlayManager.SELECT_GET_AVATAR_LAST_CONFIRM_DIALOG_PREFAB, dstHdls, onCreated
		);
	}

	/// <summary>
	/// ランキング終了ダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createRankingResultDialog(
		     RankingResultDialogParam	param,
		List<IHandle>			dstHdls,
		System.Action<RankingResultDialog>	onCreated
	) {
		this.createDialogWorldMap<RankingResultDialog, RankingResultDialogParam>(
			param, OverlayManager.RANKING_RESULT_DIALOG_PREFAB , dstHdls, onCreated
		);
	}

	/// <summary>
	/// ランキング終了リストダイアログを生成
	/// </summary>
	/// <param name="param">Parameter.</param>
	/// <param name="dstHdls">Destination Handles.</param>
	/// <param name="onCreated">Action on created.</param>
	public void createRankingResultListDialog(
		     RankingResultListDialogParam	param,
		List<IHandle>			dstHdls,
		System.Action<RankingResultListDialog>	onCreated
	) {
		this.createDialogWorldMap<RankingResultListDialog, RankingResultListDialogParam>(
			param, OverlayManager.RANKING_RESULT_LIST_DIALOG_PREFAB , dstHdls, onCreated
		);
	}
	
	public void createConfirmClanIdDialog(
		     ICommonDialogSingleButtonParam	param,
		List<IHandle>			dstHdls,
		System.Action<ConfirmClanIdDialog>	onCreated
	) {
		// Initialised through ICommonDialogSingleButtonParam directly, so ConfirmClanIdDialog must
		// derive from AbstractDialog of that interface.
		this.createDialogWorldMap<ConfirmClanIdDialog, ICommonDialogSingleButtonParam>(
			param, OverlayManager.CONFIRM_CLAN_ID_DIALOG_PREFAB , dstHdls, onCreated
		);
	}
	
	public void createInputClanIdDIalog(
		     InputDialogParam	param,
		List<IHandle>			dstHdls,
		System.Action<InputDialog>	onCreated
	) {
		// Uses the InputDialog component again, but from the clan input prefab in the WorldMap
		// pack, not the common input prefab.
		this.createDialogWorldMap<InputDialog, InputDialogParam>(
			param, OverlayManager.CLAN_INPUT_DIALOG_PREFAB, dstHdls, onCreated
		);
	}
	
	public void createClanIdResultDialog(
		     ClanIdResultDialogParam	param,
		List<IHandle>			dstHdls,
		System.Action<ClanIdResultDialog>	onCreated
	) {
		this.createDialogWorldMap<ClanIdResultDialog, ClanIdResultDialogParam>(
			param, OverlayManager.CLAN_ID_RESULT_DIALOG_PREFAB, dstHdls, onCreated
		);
	}
	
	#region Helper/Utility methods
	private void createDialogWorldMap<T,U>(
				U			param,
				string	prefabName,

		List<IHandle>	dstHdls,
		System.Action<T>	onCreated
	)
		where T : AbstractDialog<U>
		where U : class, IDialogParam {
		// Fixes the pack to SCENE_WORLDMAP and forwards everything else unchanged.
		this.createDialog<T,U>(
			param, PathDef.PACK_TYPE.SCENE_WORLDMAP, prefabName, dstHdls, onCreated
		);
	}
	
	private void createDialogWorldMap<T,U,V>(
				U			param,
				string	prefabName,

		List<IHandle>		dstHdls,
		System.Action<V>	onCreated
	)
		where T : AbstractDialog<U>
		where U : class, IDialogParam
		where V : T {
		this.createDialog<T,U,V>(
			param, PathDef.PACK_TYPE.SCENE_WORLDMAP, prefabName, dstHdls, onCreated
		);
	}
	#endregion
	#endregion
}
