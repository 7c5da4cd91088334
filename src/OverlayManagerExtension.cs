/*
 * Opens overlay dialogs and windows. Each one loads a named prefab from the menu UI resource pack
 * asynchronously, instantiates it, and hands the ready component to the caller's onCreated
 * callback. Most public extension methods only pair a prefab-name constant with a component type
 * and a parameter type, then delegate to a private helper. createOverlay does the loading and
 * instantiation. createDialog<T,U> fetches the dialog component and calls its init with the
 * parameter before the callback runs. createDialog<T,U,V> reuses that path for dialogs whose
 * component derives from a shared base dialog, and downcasts the result. Every method returns the
 * load handle at once, before the object exists, so any work on the dialog must happen inside
 * onCreated.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Static holder for OverlayManager extension methods and the prefab names they load. createOverlay
/// resolves each name under the "Overlay/" folder, so each constant must match a prefab's file name
/// there. Loading goes through the ResourceManager singleton rather than through the receiver,
/// which only lets callers write mgr.createXxx(...).
/// </summary>
public static class OverlayManagerExtension
{
	/// <summary>
	/// Bottom Button Single Prefab Name
	/// </summary>
	const string COMMON_DIALOG_SINGLE_BUTTON_PREFAB = "CommonDialogSingleButton";
	/// <summary>
	/// bottom to two buttons prefab name
	/// </summary>
	const string COMMON_DIALOG_DOUBLE_BUTTON_PREFAB = "CommonDialogDoubleButton";
	/// <summary>
	/// Bottom three button prefab name
	/// </summary>
	const string COMMON_DIALOG_THREE_BUTTON_PREFAB = "CommonDialogThreeButton";
	/// <summary>
	/// Bottom List Button Prefab Name
	/// </summary>
	const string COMMON_DIALOG_SCROLLVIEW_PREFAB = "CommonDialogScrollview";

	/// <summary>
	/// Bottom List Dual Button Prefab Name
	/// </summary>
	const string COMMON_DIALOG_SCROLLVIEW_DOUBLE_BUTTON_PREFAB = "CommonDialogScrollviewDoubleButton";

	/// <summary>
	/// Treasure chest dialog prefab name
	/// </summary>
	const string TREASURE_BOX_DIALOG_PREFAB = "TreasureBoxDialog";

	/// <summary>
	/// Treasure (item detail display) dialog prefab name
	/// </summary>
	const string TREASURE_INFO_DIALOG_PREFAB = "TreasureInfoDialog";

	/// <summary>
	/// Acquisition item dialog Prefab name
	/// </summary>
	const string TREASURE_GET_DIALOG_PREFAB = "TreasureGetDialogSingleButton";

	/// <summary>
	/// Acquisition item dialog Prefab name
	/// </summary>
	const string FOUND_TREASURE_GET_DIALOG_PREFAB = "FoundTreasureGetDialogSingleButton";

	/// <summary>
	/// Give-up dialog prefab name
	/// </summary>
	const string MISSION_DIALOG_PREFAB = "MissionDialog";

	/// <summary>
	/// Bonus dialog prefab name
	/// </summary>
	const string MISSION_CLEAR_BONUS_PREFAB = "MissionClearBonus";

	/// <summary>
	/// Bonus dialog top ranking prefab name
	/// </summary>
	const string MISSION_CLEAR_TOP_RANKER_PREFAB = "MissionClearTopRanker";
	
	/// <summary>
	/// Temporary items dialog prefab name
	/// </summary>
	const string TEMP_ITEM_DIALOG_PREFAB = "TempItemDialog";
	
	/// <summary>
	/// Continue dialog Prefab name
	/// </summary>
	const string CONTINUE_DIALOG_PREFAB = "ContinueDialog";
	
	/// <summary>
	/// Reconnection dialog prefab name
	/// </summary>
	const string RELOAD_DIALOG_PREFAB = "ReloadDialog";
	
	/// <summary>
	/// Touch screen Prefab name
	/// </summary>
	const string TOUCH_SCREEN_PREFAB = "TouchScreen";
	
	/// <summary>
	/// Deck selection dialog prefab name
	/// </summary>
	const string DECK_SELECT_DIALOG_PREFAB = "DeckSelectDialog";
	
	/// <summary>
	/// Input Dialog Prefab name
	/// </summary>
	const string INPUT_DIALOG_PREFAB = "InputDialog";
	
	/// <summary>
	/// Change avatar category dialog prefab name
	/// </summary>
	const string CHANGE_AVATAR_CATEGORY_PREFAB = "ChangeAvatarCategoryDialog";
	
	/// <summary>
	/// master Card information dialog prefab name
	/// </summary>
	const string MASTER_CARD_INFO_PREFAB = "MasterCardInfoDialog";
	
	/// <summary>
	/// Card information dialog prefab name
	/// </summary>
	const string CARD_INFO_PREFAB = "CardInfoDialog";
	
	/// <summary>
	/// Gift Box Dialog Prefab Name
	/// </summary>
	const string GIFT_BOX_PREFAB = "GiftBoxDialog";

	/// <summary>
	/// Character Select Dialog Prefab Name
	/// </summary>
	const string CHARACTER_SELECT_DIALOG_PREFAB = "CharacterSelectDialog";

	/// <summary>
	/// Friend list dialog prefab name
	/// </summary>
	const string FRIEND_LIST_DIALOG_PREFAB = "FriendListDialog";
	
	/// <summary>
	/// Friend detail dialog prefab name
	/// </summary>
	const string FRIEND_DETAIL_DIALOG_PREFAB = "FriendDetailDialog";
	
	/// <summary>
	/// Rival Detail Dialog Prefab Name
	/// </summary>
	const string RIVAL_DETAIL_DIALOG_PREFAB = "RivalDetailDialog";
	
	/// <summary>
	/// Ranking dialog prefab name.
	/// </summary>
	const string RANKING_DIALOG = "RankingDialog";
	
	/// <summary>
	/// recommended dialog prefab name
	/// </summary>
	const string RECOMMEND_DIALOG = "CommonDialogRecommend";

	/// <summary>
	/// Rechallenge Dialog Prefab Name
	/// </summary>
	const string DUNGEON_RE_CHALLENGE_PREFAB = "DungeonReChallengeDialog";
	
	/// <summary>
	/// Bottom 1 button options selection dialog Prefab name
	/// </summary>
	const string COMMON_DIALOG_SINGLE_ORDER_SELECT_PREFAB = "CommonDialogSingleOrderSelect";
	
	/// <summary>
	/// Bottom 2 button options selection dialog Prefab name
	/// </summary>
	const string COMMON_DIALOG_DOUBLE_ORDER_SELECT_PREFAB = "CommonDialogDoubleOrderSelect";
	
	/// <summary>
	/// Bottom 3 button options selection dialog Prefab name
	/// </summary>
	const string COMMON_DIALOG_TRIPLE_ORDER_SELECT_PREFAB = "CommonDialogTripleOrderSelect";
	
	/// <summary>
	/// Pass Condition Dialog Prefab Name
	/// </summary>
	const string CONDITION_DIALOG_PREFAB = "ConditionDialog";
	
	/// <summary>
	/// Minimum message dialog prefab name
	/// </summary>
	const string COMMON_DIALOG_MINI_MASSAGE = "CommonDialogMiniInfo";

	/// <summary>
	/// Icon information dialog prefab name
	/// </summary>
	const string ICON_INFO_DIALOG = "IconInfoDialog";

	/// <summary>
	/// Getting item confirmation dialog prefab name
	/// </summary>
	const string PRIZE_CONFIRM_DIALOG = "PrizeConfirmDialog";
	
	/// <summary>
	/// Item selection dialog prefab name to obtain
	/// </summary>
	const string PRIZE_SELECTION_DIALOG = "PrizeSelectionDialog";
	
	/// <summary>
	/// Dungeon Result Ranking Dialog Prefab Name
	/// </summary>
	const string DUNGEON_RESULT_RANKING_DIALOG_PREFAB = "DungeonResultRankingDialog";
	
	/// <summary>
	/// Item acquisition dialog prefab name
	/// </summary>
	const string PRIZE_DIALOG_PREFAB = "PrizeDialog";
	
	/// <summary>
	/// Ranking point raising condition print dialog prefab name
	/// </summary>
	const string RANKING_POINT_UP_CONDITION_DIALOG = "RankingPointUpConditionDialog";

	/// <summary>
	/// Prefab name for HP double button
	/// </summary>
	const string COMMON_DIALOG_CHARACTER_HP_DOUBLE_BUTTON_PREFAB = "CommonDialogCharacterHpDoubleButton";

	/// <summary>
	/// Monument
	/// </summary>
	const string MONOLITF_ROULETE_PREFAB = "MonolithRoulette";

	/// <summary>
	/// Bottom 3 button AP cut-off dialog Prefab name
	/// </summary>
	const string COMMON_DIALOG_DUNGEON_CHARGE			= "CommonDialogDungeonCharge";
	
	/// <summary>
	/// select received Dialog avatar Prefab name
	/// </summary>
	const string SELECT_GET_AVATAR_DIALOG_PREFAB		= "SelectGetAvatarDialog";

	/// <summary>
	/// Receive avatar selection dialog 2 Prefab name
	/// </summary>
	const string SELECT_GET_AVATAR_CONFIRM_DIALOG_PREFAB = "SelectGetAvatarConfirmDialog";
	
	/// <summary>
	/// Receive avatar selection dialog 3 Prefab name
	/// </summary>
	const string SELECT_GET_AVATAR_LAST_CONFIRM_DIALOG_PREFAB = "SelectGetAvatarLastConfirmDialog";

	/// <summary>
	/// Card Sale dialog 2 Prefab name
	/// </summary>
	const string CARD_SALE_DIALOG_PREFAB = "CardSaleDialog";
	
	/// <summary>
	/// rest dialog prefab name
	/// </summary>
	const string REST_DIALOG_PREFAB = "RestDialog";
	
	
	/// <summary>
	/// Acquisition of master medal confirmation dialog prefab name
	/// </summary>
	const string GET_MASTER_MEDAL_CONFIRM_DIALOG_PREFAB = "GetMasterMedalConfirmDialog";
	
	/// <summary>
	/// Item dialog prefab name
	/// </summary>
	const string ITEM_DIALOG_PREFAB = "ItemDialog";
	
	/// <summary>
	/// Information dialog prefab name
	/// </summary>
	const string INFO_DIALOG_PREFAB = "CockpitInfoDialog";
	
	/// <summary>
	/// Enemy Status Dialog Prefab Name
	/// </summary>
	const string ENEMY_STATUS_DIALOG_PREFAB = "EnemyStatusDialog";
	
	/// <summary>
	/// Help dialog prefab name
	/// </summary>
	const string HELP_DIALOG_PREFAB = "InfoHelpDialog";
	
	/// <summary>
	/// Shop dialog prefab name
	/// </summary>
	const string SHOP_DIALOG_PREFAB = "ShopDialog";

	/// <summary>
	/// Shop sales dialog prefab name
	/// </summary>
	const string SHOP_BUY_NON_BILLING_DIALOG = "ShopBuyNonBillingDialog";

	/// <summary>
	/// Card information Forgotten Prefab Name
	/// </summary>
	const string LOST_POPUP_DIALOG_PREFAB = "LostArchiveDialogPopup";

	/// <summary>
	/// Card Information Remains Prefab Name
	/// </summary>
	const string LOST_DIALOG_ENEMY_PREFAB = "LostArchiveDialogEnemy";

	/// <summary>
	/// Card Getting Trace Name
	/// </summary>
	const string LOST_GET_CARD_PREFAB = "LostArchiveGetCard";

	/// <summary>
	/// Dungeon Information Dialog Prefab Name
	/// </summary>
	const string DUNGEON_INFO_DIOLOG_PREFAB = "DungeonInformationDialog";

	/// <summary>
	/// Purchase dialog prefab name
	/// </summary>
	const string SHOP_BUY_BILLING_DIALOG = "ShopBuyBillingDialog";
	
	/// <summary>
	/// Rankings result dialog prefab name
	/// </summary>
	const string RANKING_RESULT_DIALOG = "RankingResultDialog";
	
	/// <summary>
	/// Ranking result list dialog prefab name
	/// </summary>
	const string RANKING_RESULT_LIST_DIALOG = "RankingResultListDialog";
	
	/// <summary>
	/// Notice Detail Dialog Prefab Name
	/// </summary>
	const string NOTICE_DETAIL_DIALOG = "NoticeDetailDialog";
	
	/// <summary>
	/// Title Dialog Prefab Name
	/// </summary>
	const string TITLE_DIALOG_PREFAB = "TitleDialog";
	
	/// <summary>
	/// Age input dialog prefab name
	/// </summary>
	const string SHOP_AGE_INPUT_DIALOG = "ShopAgeInputDialog";
	/// <summary>
	/// Age check confirmation dialog Prefab name
	/// </summary>
	const string SHOP_AGE_CONFIRM_DIALOG = "ShopAgeConfirmDialog";
	/// <summary>
	/// Small white display of communication Dialog Prefab name
	/// </summary>
	const string COMMON_DIALOG_CONNECTING_SMALL = "CommonDialogConnectingSmall";
	
	/// <summary>
	/// ID confirmation dialog prefab name
	/// </summary>
	const string CONFIRM_CLAN_ID_DIALOG_PREFAB = "ClanIdCopyDialog";
	
	/// <summary>
	/// ID input dialog prefab name
	/// </summary>
	const string CLAN_INPUT_DIALOG = "ClanInputDialog";
	
	/// <summary>
	/// Clan ID confirmation dialog prefab name
	/// </summary>
	const string CLAN_ID_RESULT_DIALOG = "ClanIdResultDialog";
	
	/// <summary>
	/// Survivors all action result list dialog prefab name
	/// </summary>
	const string RANKERS_ACTION_RESULT_SCROLLVIEW_DIALOG = "RankersActionResultScrollview";
	
	/// <summary>
	/// Hero Locator survey dialog prefab name
	/// </summary>
	const string QUESTION_CHOICE_DIALOG = "QuestionChoiceDialog"; 

	/// <summary>
	/// Hero Locator Survey Results Dialog Prefab Name
	/// </summary>
	const string HERO_QUESTIONNAIRE_RESULT_DIALOG = "HeroQuestionnaireResultDialog";
	/// <summary>
	/// Hero Locator Anniversary Survey Dialog Prefab Name
	/// </summary>
	const string HERO_QUESTIONNAIRE_DIALOG = "HeroQuestionnaireDialog";	
	/// <summary>
	/// Treasure Simple Display Dialog Prefab Name
	/// </summary>
	const string TREASURE_SIMPLE_DISP_DIALOG = "TreasureSimpleDispDialog";
	/// <summary>
	/// Simple Display Image Dialog Prefab Name
	/// </summary>
	const string IMAGE_SIMPLE_DISP_DIALOG = "ImageSimpleDispDialog";

	/// <summary>
	/// Quest Code Input Dialog Prefab Name
	/// </summary>
	const string SERIAL_CODE_INPUT_DIALOG = "SerialCodeInputDialog";

	/// <summary>
	/// Hero item acquisition dialog prefab name
	/// </summary>
	const string HERO_RESULT_PRIZE_DIALOG = "HeroResultPrizeDialog";

	/// <summary>
	/// Hero item acquisition dialog 2 prefab name
	/// </summary>
	const string HERO_RESULT_WATCH_PRIZE_DIALOG = "HeroResultPrizeWacthDialog";

	/// <summary>
	/// Bottom 1 button web browser dialog Prefab name
	/// </summary>
	const string COMMON_DIALOG_WEB_VIEW				= "CommonDialogWebView";

	/// <summary>
	/// Reconnect category selection dialog Prefab name
	/// </summary>
	const string RELOAD_CATEGORY_SELECT_DIALOG		= "ReloadCategorySelectDialog";
	
	/// <summary>
	/// Setting dialog prefab name
	/// </summary>
	const string CONFIG_DIALOG_PREFAB = "ConfigDialog";

	/// <summary>
	/// Cash payment confirmation dialog prefab name 
	/// </summary>
	const string BILLING_STONE_CONFIRM_DIALOG_PREFAB = "BillingStoneConfirmDialog";

	/// <summary>
	///  Common dialog to display a small communication in the loading Prefab name 
	/// </summary>
	const string COMMON_DIALOG_LOADING_SMALL          = "CommonDialogLoadingSmall";
	
	/// <summary>
	/// Invite code confirmation dialog prefab name 
	/// </summary>
	const string ACCOUNT_INVITE_CODE_CONFIRM_DIALOG_PREFAB = "AccountInviteCodeConfirmDialog";

	/// <summary>
	/// Notice List Dialog Prefab Name
	/// </summary>
	const string NOTICE_LIST_DIALOG = "NoticeListDialog";

	/// <summary>
	/// Message window prefab name
	/// </summary>
	const string MESSAGE_WINDOW_PREFAB = "MessageWindow";

	/// <summary>
	/// Tutorial message window prefab name
	/// </summary>
	const string TUTORIAL_MESSAGE_WINDOW_PREFAB = "TutorialMessageWindow";

	/// <summary>
	/// Opens the plain single-button common dialog. The CommonDialogSingleButton component is
	/// looked up on the new instance and given param through init before onCreated runs. A null
	/// onCreated is accepted: the dialog is still created and initialised, but the caller never
	/// gets the component.
	/// </summary>
	public static IHandle createCommonDialogSingleButton(this OverlayManager mgr, ICommonDialogSingleButtonParam param, System.Action<CommonDialogSingleButton> onCreated)
	{
		return createDialog<CommonDialogSingleButton, ICommonDialogSingleButtonParam>(param, COMMON_DIALOG_SINGLE_BUTTON_PREFAB, onCreated);
	}

	/// <summary>
	/// Opens the plain double-button dialog. The component type matches the param interface one to
	/// one, so no downcast is involved and onCreated receives exactly what GetComponent found.
	/// </summary>
	public static IHandle createCommonDialogDoubleButton(this OverlayManager mgr, ICommonDialogDoubleButtonParam param, System.Action<CommonDialogDoubleButton> onCreated)
	{
		return createDialog<CommonDialogDoubleButton, ICommonDialogDoubleButtonParam>(param, COMMON_DIALOG_DOUBLE_BUTTON_PREFAB, onCreated);
	}

	/// <summary>
	/// Uses the same ICommonDialogDoubleButtonParam as the plain double-button dialog but loads a
	/// different prefab and fetches a CommonDialogCharacterHpDoubleButton from it. For this to
	/// compile, that component must be an AbstractDialog&lt;ICommonDialogDoubleButtonParam&gt;, so
	/// callers can build the same parameter object for either dialog.
	/// </summary>
	public static IHandle createCommonDialogCharacterHpDoubleButton(this OverlayManager mgr, ICommonDialogDoubleButtonParam param, System.Action<CommonDialogCharacterHpDoubleButton> onCreated)
	{
		return createDialog<CommonDialogCharacterHpDoubleButton, ICommonDialogDoubleButtonParam>(param, COMMON_DIALOG_CHARACTER_HP_DOUBLE_BUTTON_PREFAB, onCreated);
	}

	/// <summary>
	/// Opens the plain three-button dialog. The same base type is reused by the dungeon-charge
	/// dialog further down.
	/// </summary>
	public static IHandle createCommonDialogThreeButton(this OverlayManager mgr, ICommonDialogThreeButtonParam param, System.Action<CommonDialogThreeButton> onCreated)
	{
		return createDialog<CommonDialogThreeButton, ICommonDialogThreeButtonParam>(param, COMMON_DIALOG_THREE_BUTTON_PREFAB, onCreated);
	}
	
	public static IHandle createCommonDialogScrollview(this OverlayManager mgr, ICommonDialogScrollviewParam param, System.Action<CommonDialogScrollview> onCreated)
	{
		// Takes the three-type path. The component is looked up as CommonDialogSingleButton and
		// initialised with param typed as ICommonDialogSingleButtonParam, then cast to
		// CommonDialogScrollview for the callback. This compiles only because
		// ICommonDialogScrollviewParam converts to the base interface and CommonDialogScrollview
		// derives from CommonDialogSingleButton. If the prefab's single-button component is not a
		// CommonDialogScrollview, onCreated receives null.
		return createDialog<CommonDialogSingleButton, ICommonDialogSingleButtonParam, CommonDialogScrollview>(param, COMMON_DIALOG_SCROLLVIEW_PREFAB, onCreated);
	}

	public static IHandle createCommonDialogScrollviewDoubleButton(this OverlayManager mgr, ICommonDialogScrollviewDoubleButtonParam param, System.Action<CommonDialogScrollViewDoubleButton> onCreated)
	{
		// Same pattern as the scrollview dialog, one level up. The component is found and
		// initialised as CommonDialogDoubleButton with the base double-button interface, then
		// downcast to CommonDialogScrollViewDoubleButton before the callback.
		return createDialog<CommonDialogDoubleButton, ICommonDialogDoubleButtonParam, CommonDialogScrollViewDoubleButton>(param, COMMON_DIALOG_SCROLLVIEW_DOUBLE_BUTTON_PREFAB, onCreated);
	}
	/// <summary>
	/// Opens the treasure box dialog on the two-type path. TreasureBoxDialogParam is a concrete
	/// class here rather than an interface, which the helper's class constraint allows.
	/// </summary>
	public static IHandle createTreasureBoxDialog(this OverlayManager mgr, TreasureBoxDialogParam param, System.Action<TreasureBoxDialog> onCreated)
	{
		return createDialog<TreasureBoxDialog, TreasureBoxDialogParam>(param, TREASURE_BOX_DIALOG_PREFAB, onCreated);
	}
	/// <summary>
	/// Opens the treasure detail dialog. The prefab must carry a TreasureInfoDialog component,
	/// because GetComponent looks up exactly that type (or a subclass) before init is called.
	/// </summary>
	public static IHandle createTreasureInfoDialog(this OverlayManager mgr, TreasureInfoDialogParam param, System.Action<TreasureInfoDialog> onCreated)
	{
		return createDialog<TreasureInfoDialog, TreasureInfoDialogParam>(param, TREASURE_INFO_DIALOG_PREFAB, onCreated);
	}
	public static IHandle createTreasureGetDialog(this OverlayManager mgr, ITreasureGetDialogParam param, System.Action<TreasureGetDialog> onCreated)
	{
		// Shares the single-button base with the scrollview dialog but loads the
		// TreasureGetDialogSingleButton prefab. onCreated gets the component downcast to
		// TreasureGetDialog, or null if the found component is only the base type.
		return createDialog<CommonDialogSingleButton, ICommonDialogSingleButtonParam, TreasureGetDialog>(param, TREASURE_GET_DIALOG_PREFAB, onCreated);
	}

	public static IHandle createFoundTreasureGetDialog(this OverlayManager mgr, IFoundTreasureGetDialogParam param, System.Action<FoundTreasureGetDialog> onCreated)
	{
		// Works like createTreasureGetDialog with its own prefab and target type. init is still
		// called through the CommonDialogSingleButton base with param viewed as
		// ICommonDialogSingleButtonParam.
		return createDialog<CommonDialogSingleButton, ICommonDialogSingleButtonParam, FoundTreasureGetDialog>(param, FOUND_TREASURE_GET_DIALOG_PREFAB, onCreated);
	}
	/// <summary>
	/// Opens the mission dialog with its own component and parameter types on the two-type path.
	/// </summary>
	public static IHandle createMissionDialog(this OverlayManager mgr, MissionDialogParam param, System.Action<MissionDialog> onCreated)
	{
		return createDialog<MissionDialog, MissionDialogParam>(param, MISSION_DIALOG_PREFAB, onCreated);
	}
	/// <summary>
	/// The first of two overloads with this name. Overload resolution picks this one when the
	/// argument is a MissionClearBonusDialogParam, which loads the MissionClearBonus prefab.
	/// </summary>
	public static IHandle createMissionClearBonusDialog(this OverlayManager mgr, MissionClearBonusDialogParam param, System.Action<MissionClearBonusDialog> onCreated)
	{
		return createDialog<MissionClearBonusDialog, MissionClearBonusDialogParam>(param, MISSION_CLEAR_BONUS_PREFAB, onCreated);
	}
	/// <summary>
	/// Same method name as the overload above. Passing a MissionClearTopRankerDialogParam selects
	/// this one, which loads the top-ranker prefab and fetches a MissionClearTopRankerDialog
	/// instead.
	/// </summary>
	public static IHandle createMissionClearBonusDialog(this OverlayManager mgr, MissionClearTopRankerDialogParam param, System.Action<MissionClearTopRankerDialog> onCreated)
	{
		return createDialog<MissionClearTopRankerDialog, MissionClearTopRankerDialogParam>(param, MISSION_CLEAR_TOP_RANKER_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Opens the temporary items dialog on the two-type path.
	/// </summary>
	public static IHandle createTempItemDialog(this OverlayManager mgr, TempItemDialogParam param, System.Action<TempItemDialog> onCreated)
	{
		return createDialog<TempItemDialog, TempItemDialogParam>(param, TEMP_ITEM_DIALOG_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Opens the continue dialog on the two-type path. As with every method here, the returned
	/// handle comes back before the dialog exists.
	/// </summary>
	public static IHandle createContinueDialog(this OverlayManager mgr, ContinueDialogParam param, System.Action<ContinueDialog> onCreated)
	{
		return createDialog<ContinueDialog, ContinueDialogParam>(param, CONTINUE_DIALOG_PREFAB, onCreated);
	}

	/// <summary>
	/// Builds the message window without the dialog helpers. MessageWindow is configured by
	/// assigning its param field rather than by calling init, so it need not derive from
	/// AbstractDialog.
	/// </summary>
	public static IHandle createMessageWindow(this OverlayManager mgr, IMessageWindowParam param, System.Action<MessageWindow> onCreated)
	{
		return createOverlay(MESSAGE_WINDOW_PREFAB, go => {
			// If the prefab is active, Awake and OnEnable have already run inside Instantiate by
			// this point. Code there cannot see param, while Start, which runs later, can.
			var window = go.GetComponent<MessageWindow>();
			window.param = param;
			// onCreated runs only after param is assigned, so the callback sees a configured
			// window.
			if (onCreated != null) onCreated(window);
		}); 
	}

	/// <summary>
	/// Opens a full-overlay touch screen. It takes no parameter object; the action to run on touch
	/// is stored on the component instead.
	/// </summary>
	public static IHandle createTouchScreen(this OverlayManager mgr, System.Action touchedCallback, System.Action<TouchScreen> onCreated)
	{
		return createOverlay(TOUCH_SCREEN_PREFAB, go => {
			var window = go.GetComponent<TouchScreen>();
			// touchedCallback is stored as given. Whatever TouchScreen does when it is null is
			// decided in that component.
			window.touchedCallback = touchedCallback;
			if (onCreated != null) onCreated(window);
		});
	}
	
	/// <summary>
	/// Opens the deck selection dialog on the two-type path.
	/// </summary>
	public static IHandle createDeckSelectDialog(this OverlayManager mgr, DeckSelectDialogParam param, System.Action<DeckSelectDialog> onCreated)
	{
		return createDialog<DeckSelectDialog, DeckSelectDialogParam>(param, DECK_SELECT_DIALOG_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Opens the generic input dialog. The clan ID and serial code inputs below reuse
	/// InputDialogParam with other prefabs.
	/// </summary>
	public static IHandle createInputDialog(this OverlayManager mgr, InputDialogParam param, System.Action<InputDialog> onCreated)
	{
		return createDialog<InputDialog, InputDialogParam>(param, INPUT_DIALOG_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Opens the avatar category change dialog on the two-type path.
	/// </summary>
	public static IHandle createChangeAvatarCategoryDialog(this OverlayManager mgr, ChangeAvatarCategoryDialogParam param, System.Action<ChangeAvatarCategoryDialog> onCreated)
	{
		return createDialog<ChangeAvatarCategoryDialog, ChangeAvatarCategoryDialogParam>(param, CHANGE_AVATAR_CATEGORY_PREFAB, onCreated);
	}

	/// <summary>
	/// Opens the condition dialog on the two-type path.
	/// </summary>
	public static IHandle createConditionDialog(this OverlayManager mgr, ConditionDialogParam param, System.Action<ConditionDialog> onCreated)
	{
		return createDialog<ConditionDialog, ConditionDialogParam>(param, CONDITION_DIALOG_PREFAB, onCreated);
	}
	
	/// <summary>
	/// The single, double and triple order-select dialogs each have their own component and
	/// parameter class. Unlike the plain button dialogs, none of them goes through a shared base
	/// type.
	/// </summary>
	public static IHandle createCommonDialogSingleOrderSelect(this OverlayManager mgr, CommonDialogSingleOrderSelectParam param, System.Action<CommonDialogSingleOrderSelect> onCreated)
	{
		return createDialog<CommonDialogSingleOrderSelect, CommonDialogSingleOrderSelectParam>(param, COMMON_DIALOG_SINGLE_ORDER_SELECT_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Opens the double order-select dialog on the two-type path.
	/// </summary>
	public static IHandle createCommonDialogDoubleOrderSelect(this OverlayManager mgr, CommonDialogDoubleOrderSelectParam param, System.Action<CommonDialogDoubleOrderSelect> onCreated)
	{
		return createDialog<CommonDialogDoubleOrderSelect, CommonDialogDoubleOrderSelectParam>(param, COMMON_DIALOG_DOUBLE_ORDER_SELECT_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Opens the triple order-select dialog on the two-type path.
	/// </summary>
	public static IHandle createCommonDialogTripleOrderSelect(this OverlayManager mgr, CommonDialogTripleOrderSelectParam param, System.Action<CommonDialogTripleOrderSelect> onCreated)
	{
		return createDialog<CommonDialogTripleOrderSelect, CommonDialogTripleOrderSelectParam>(param, COMMON_DIALOG_TRIPLE_ORDER_SELECT_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Loads the prefab named by COMMON_DIALOG_MINI_MASSAGE and initialises the
	/// CommonDialogMiniMessage on it.
	/// </summary>
	public static IHandle createCommonDialogMiniMessage(this OverlayManager mgr, CommonDialogMiniMessageParam param, System.Action<CommonDialogMiniMessage> onCreated)
	{
		return createDialog<CommonDialogMiniMessage, CommonDialogMiniMessageParam>(param, COMMON_DIALOG_MINI_MASSAGE, onCreated);
	}
	
	/// <summary>
	/// The master card and plain card info dialogs use separate prefabs, components and parameter
	/// classes.
	/// </summary>
	public static IHandle createMasterCardInfoDialog(this OverlayManager mgr, MasterCardInfoDialogParam param, System.Action<MasterCardInfoDialog> onCreated)
	{
		return createDialog<MasterCardInfoDialog, MasterCardInfoDialogParam>(param, MASTER_CARD_INFO_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Opens the card information dialog on the two-type path.
	/// </summary>
	public static IHandle createCardInfoDialog(this OverlayManager mgr, CardInfoDialogParam param, System.Action<CardInfoDialog> onCreated)
	{
		return createDialog<CardInfoDialog, CardInfoDialogParam>(param, CARD_INFO_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Opens the gift box dialog on the two-type path.
	/// </summary>
	public static IHandle createGiftBoxDialog(this OverlayManager mgr, GiftBoxDialogParam param, System.Action<GiftBoxDialog> onCreated)
	{
		return createDialog<GiftBoxDialog, GiftBoxDialogParam>(param, GIFT_BOX_PREFAB, onCreated);
	}

	/// <summary>
	/// Opens the character selection dialog on the two-type path.
	/// </summary>
	public static IHandle createCharacterSelectDialog(this OverlayManager mgr, CharacterSelectDialogParam param, System.Action<CharacterSelectDialog> onCreated)
	{
		return createDialog<CharacterSelectDialog, CharacterSelectDialogParam>(param, CHARACTER_SELECT_DIALOG_PREFAB, onCreated);
	}

	/// <summary>
	/// Opens the friend list dialog on the two-type path.
	/// </summary>
	public static IHandle createFriendListDialog(this OverlayManager mgr, FriendListDialogParam param, System.Action<FriendListDialog> onCreated)
	{
		return createDialog<FriendListDialog, FriendListDialogParam>(param, FRIEND_LIST_DIALOG_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Opens the friend detail dialog on the two-type path.
	/// </summary>
	public static IHandle createFriendDetailDialog(this OverlayManager mgr, FriendDetailDialogParam param, System.Action<FriendDetailDialog> onCreated)
	{
		return createDialog<FriendDetailDialog, FriendDetailDialogParam>(param, FRIEND_DETAIL_DIALOG_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Opens the rival detail dialog on the two-type path.
	/// </summary>
	public static IHandle createRivalDetailDialog(this OverlayManager mgr, RivalDetailDialogParam param, System.Action<RivalDetailDialog> onCreated)
	{
		return createDialog<RivalDetailDialog, RivalDetailDialogParam>(param, RIVAL_DETAIL_DIALOG_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Loads the prefab named by RANKING_DIALOG.
	/// </summary>
	public static IHandle createRankingDialog(this OverlayManager mgr, RankingDialogParam param, System.Action<RankingDialog> onCreated)
	{
		return createDialog<RankingDialog, RankingDialogParam>(param, RANKING_DIALOG, onCreated);
	}
	
	/// <summary>
	/// The method name says Recommend, but the prefab and component are the CommonDialogRecommend
	/// ones.
	/// </summary>
	public static IHandle createRecommendDialog(this OverlayManager mgr, CommonDialogRecommendParam param, System.Action<CommonDialogRecommend> onCreated)
	{
		return createDialog<CommonDialogRecommend, CommonDialogRecommendParam>(param, RECOMMEND_DIALOG, onCreated);
	}

	/// <summary>
	/// Opens the dungeon retry dialog on the two-type path.
	/// </summary>
	public static IHandle createDungeonReChallengeDialog(this OverlayManager mgr, DungeonReChallengeDialogParam param, System.Action<DungeonReChallengeDialog> onCreated)
	{
		return createDialog<DungeonReChallengeDialog, DungeonReChallengeDialogParam>(param, DUNGEON_RE_CHALLENGE_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Opens the icon information dialog on the two-type path.
	/// </summary>
	public static IHandle createIconInfoDialog(this OverlayManager mgr, IconInfoDialogParam param, System.Action<IconInfoDialog> onCreated)
	{
		return createDialog<IconInfoDialog, IconInfoDialogParam>(param, ICON_INFO_DIALOG, onCreated);
	}

	/// <summary>
	/// The method is named createPrizeConfirmDialog, but the component and parameter types are
	/// PrizeConfirmationDialog and PrizeConfirmationDialogParam.
	/// </summary>
	public static IHandle createPrizeConfirmDialog(this OverlayManager mgr, PrizeConfirmationDialogParam param, System.Action<PrizeConfirmationDialog> onCreated)
	{
		return createDialog<PrizeConfirmationDialog, PrizeConfirmationDialogParam>(param, PRIZE_CONFIRM_DIALOG, onCreated);
	}
	
	/// <summary>
	/// Opens the prize selection dialog on the two-type path.
	/// </summary>
	public static IHandle createPrizeSelectionDialog(this OverlayManager mgr, PrizeSelectionDialogParam param, System.Action<PrizeSelectionDialog> onCreated)
	{
		return createDialog<PrizeSelectionDialog, PrizeSelectionDialogParam>(param, PRIZE_SELECTION_DIALOG, onCreated);
	}
	
	/// <summary>
	/// Opens the dungeon result ranking dialog on the two-type path.
	/// </summary>
	public static IHandle createDungeonResultRankingDialog(this OverlayManager mgr, DungeonResultRankingDialogParam param, System.Action<DungeonResultRankingDialog> onCreated)
	{
		return createDialog<DungeonResultRankingDialog, DungeonResultRankingDialogParam>(param, DUNGEON_RESULT_RANKING_DIALOG_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Opens the prize dialog on the two-type path.
	/// </summary>
	public static IHandle createPrizeDialog(this OverlayManager mgr, PrizeDialogParam param, System.Action<PrizeDialog> onCreated)
	{
		return createDialog<PrizeDialog, PrizeDialogParam>(param, PRIZE_DIALOG_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Opens the ranking point condition dialog on the two-type path.
	/// </summary>
	public static IHandle createRankingPointUpConditionDialog(this OverlayManager mgr, RankingPointUpConditionDialogParam param, System.Action<RankingPointUpConditionDialog> onCreated)
	{
		return createDialog<RankingPointUpConditionDialog, RankingPointUpConditionDialogParam>(param, RANKING_POINT_UP_CONDITION_DIALOG, onCreated);
	}

	public static IHandle createMonolithRoulette(this OverlayManager mgr, MonolithRouletteDialogParam param, System.Action<MonolithRoulette> onCreated)
	{
		// Loads the prefab named by MONOLITF_ROULETE_PREFAB and fetches a MonolithRoulette
		// component initialised with MonolithRouletteDialogParam.
		return createDialog<MonolithRoulette, MonolithRouletteDialogParam>(param, MONOLITF_ROULETE_PREFAB, onCreated);
	}
	
	public static IHandle createCommonDialogDungeonCharge(this OverlayManager mgr, CommonDialogDungeonChargeParam param, System.Action<CommonDialogDungeonCharge> onCreated)
	{
		// Goes through the three-button base. The component is found and initialised as
		// CommonDialogThreeButton, with CommonDialogDungeonChargeParam passed as
		// ICommonDialogThreeButtonParam, then downcast to CommonDialogDungeonCharge. The callback
		// gets null if that cast fails.
		return createDialog<CommonDialogThreeButton, ICommonDialogThreeButtonParam, CommonDialogDungeonCharge>(param, COMMON_DIALOG_DUNGEON_CHARGE, onCreated);
	}
	
	/// <summary>
	/// The first of three avatar selection steps. Each step has its own prefab, component and
	/// parameter type, and this extension keeps no state linking one step to the next.
	/// </summary>
	public static IHandle createSelectGetAvatarDialog(this OverlayManager mgr, SelectGetAvatarDialogParam param, System.Action<SelectGetAvatarDialog> onCreated)
	{
		return createDialog<SelectGetAvatarDialog, SelectGetAvatarDialogParam>(param, SELECT_GET_AVATAR_DIALOG_PREFAB, onCreated);
	}
	
	/// <summary>
	/// The second avatar selection step, on the two-type path.
	/// </summary>
	public static IHandle createSelectGetAvatarConfirmDialog(this OverlayManager mgr, SelectGetAvatarConfirmDialogParam param, System.Action<SelectGetAvatarConfirmDialog> onCreated)
	{
		return createDialog<SelectGetAvatarConfirmDialog, SelectGetAvatarConfirmDialogParam>(param, SELECT_GET_AVATAR_CONFIRM_DIALOG_PREFAB, onCreated);
	}
	
	/// <summary>
	/// The third avatar selection step, on the two-type path.
	/// </summary>
	public static IHandle createSelectGetAvatarLastConfirmDialog(this OverlayManager mgr, SelectGetAvatarLastConfirmDialogParam param, System.Action<SelectGetAvatarLastConfirmDialog> onCreated)
	{
		return createDialog<SelectGetAvatarLastConfirmDialog, SelectGetAvatarLastConfirmDialogParam>(param, SELECT_GET_AVATAR_LAST_CONFIRM_DIALOG_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Opens the card sale dialog on the two-type path.
	/// </summary>
	public static IHandle createCardSaleDialog(this OverlayManager mgr, CardSaleDialogParam param, System.Action<CardSaleDialog> onCreated)
	{
		return createDialog<CardSaleDialog, CardSaleDialogParam>(param, CARD_SALE_DIALOG_PREFAB, onCreated);
	}
	
	public static IHandle createRestDialog(this OverlayManager mgr, RestDialogParam param, System.Action<RestDialog> onCreated)
	{
		// Goes through the double-button base. init receives RestDialogParam viewed as
		// ICommonDialogDoubleButtonParam, and onCreated gets the component cast to RestDialog.
		return createDialog<CommonDialogDoubleButton, ICommonDialogDoubleButtonParam, RestDialog>(param, REST_DIALOG_PREFAB, onCreated);
	}
	
	public static IHandle createGetMasterMedalConfirmDialog(this OverlayManager mgr, GetMasterMedalConfirmDialogParam param, System.Action<GetMasterMedalConfirmDialog> onCreated)
	{
		// Uses the same double-button base and downcast as the rest dialog, with the
		// GetMasterMedalConfirmDialog prefab and type.
		return createDialog<CommonDialogDoubleButton, ICommonDialogDoubleButtonParam, GetMasterMedalConfirmDialog>(param, GET_MASTER_MEDAL_CONFIRM_DIALOG_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Opens the item dialog on the two-type path.
	/// </summary>
	public static IHandle createItemDialog(this OverlayManager mgr, ItemDialogParam param, System.Action<ItemDialog> onCreated)
	{
		return createDialog<ItemDialog, ItemDialogParam>(param, ITEM_DIALOG_PREFAB, onCreated);
	}
	
	/// <summary>
	/// The method is named createInfoDialog, but it loads the CockpitInfoDialog prefab and
	/// component.
	/// </summary>
	public static IHandle createInfoDialog(this OverlayManager mgr, CockpitInfoDialogParam param, System.Action<CockpitInfoDialog> onCreated)
	{
		return createDialog<CockpitInfoDialog, CockpitInfoDialogParam>(param, INFO_DIALOG_PREFAB, onCreated);
	}
	
	public static IHandle createEnemyStatusDialog(this OverlayManager mgr, EnemyStatusDialogParam param, System.Action<EnemyStatusDialog> onCreated)
	{
		// Opens the enemy status dialog on the two-type path.
		return createDialog<EnemyStatusDialog, EnemyStatusDialogParam>(param, ENEMY_STATUS_DIALOG_PREFAB, onCreated);
	}
	
	/// <summary>
	/// Takes no parameter. The prefab is instantiated and its HelpDialog component is handed over
	/// as is, with no init or field assignment, so any setup falls to the caller's callback.
	/// </summary>
	public static IHandle createHelpDialog(this OverlayManager mgr, System.Action<HelpDialog> onCreated)
	{
		return createOverlay(HELP_DIALOG_PREFAB, go => {
			var dlg = go.GetComponent<HelpDialog>();
			if (onCreated != null) onCreated(dlg);
		});
	}

	/// <summary>
	/// Opens the shop dialog on the two-type path.
	/// </summary>
	public static IHandle createShopDialog(this OverlayManager mgr, ShopDialogParam param, System.Action<ShopDialog> onCreated)
	{
		return createDialog<ShopDialog, ShopDialogParam>(param, SHOP_DIALOG_PREFAB, onCreated);
	}

	/// <summary>
	/// The non-billing and billing purchase dialogs are separate prefabs and types. The billing one
	/// is created further down.
	/// </summary>
	public static IHandle createShopBuyNonBillingDialog(this OverlayManager mgr, ShopBuyNonBillingDialogParam param, System.Action<ShopBuyNonBillingDialog> onCreated)
	{
		return createDialog<ShopBuyNonBillingDialog, ShopBuyNonBillingDialogParam>(param, SHOP_BUY_NON_BILLING_DIALOG, onCreated);
	}

	/// <summary>
	/// The three methods on the Lost Archive prefabs each pair their own component with their own
	/// parameter class on the two-type path.
	/// </summary>
	public static IHandle createLostPopupDialog(this OverlayManager mgr,LostArchiveDialogPopupParam param, System.Action<LostArchiveDialogPopup> onCreated)
	{
		return createDialog<LostArchiveDialogPopup,LostArchiveDialogPopupParam>(param, LOST_POPUP_DIALOG_PREFAB, onCreated);
	}
	/// <summary>
	/// Opens the Lost Archive enemy dialog on the two-type path.
	/// </summary>
	public static IHandle createLostDialogEnemy(this OverlayManager mgr,LostArchiveDialogEnemyParam param, System.Action<LostArchiveDialogEnemy> onCreated)
	{
		return createDialog<LostArchiveDialogEnemy,LostArchiveDialogEnemyParam>(param, LOST_DIALOG_ENEMY_PREFAB, onCreated);
	}
	/// <summary>
	/// Opens the Lost Archive card-get dialog on the two-type path.
	/// </summary>
	public static IHandle createLostGetCardDialog(this OverlayManager mgr,LostArchiveGetCardParam param, System.Action<LostArchiveGetCard> onCreated)
	{
		return createDialog<LostArchiveGetCard,LostArchiveGetCardParam>(param, LOST_GET_CARD_PREFAB, onCreated);
	}

	public static IHandle createDungeonInfoDialog(this OverlayManager mgr, DungeonInformationDialogParam param, System.Action<DungeonInformationDialog> onCreated)
	{
		// Loads the prefab named by DUNGEON_INFO_DIOLOG_PREFAB.
		return createDialog<DungeonInformationDialog, DungeonInformationDialogParam>(param, DUNGEON_INFO_DIOLOG_PREFAB, onCreated);
	}

	public static IHandle createShopBuyBillingDialog(this OverlayManager mgr, ShopBuyBillingDialogParam param, System.Action<ShopBuyBillingDialog> onCreated)
	{
		// Opens the billing purchase dialog on the two-type path.
		return createDialog<ShopBuyBillingDialog, ShopBuyBillingDialogParam>(param, SHOP_BUY_BILLING_DIALOG, onCreated);
	}
	
	public static IHandle createRankingResultDialog(this OverlayManager mgr, RankingResultDialogParam param, System.Action<RankingResultDialog> onCreated)
	{
		// The ranking result dialog and its list variant use separate prefabs and parameter
		// classes.
		return createDialog<RankingResultDialog, RankingResultDialogParam>(param, RANKING_RESULT_DIALOG, onCreated);
	}
	
	public static IHandle createRankingResultListDialog(this OverlayManager mgr, RankingResultListDialogParam param, System.Action<RankingResultListDialog> onCreated)
	{
		// Opens the ranking result list dialog on the two-type path.
		return createDialog<RankingResultListDialog, RankingResultListDialogParam>(param, RANKING_RESULT_LIST_DIALOG, onCreated);
	}
	
	public static IHandle createNoticeDialog(this OverlayManager mgr, NoticeDetailDialogParam param, System.Action<NoticeDetailDialog> onCreated)
	{
		// The method is named createNoticeDialog, but it loads the notice detail prefab. The list
		// is opened by createNoticeListDialog.
		return createDialog<NoticeDetailDialog, NoticeDetailDialogParam>(param, NOTICE_DETAIL_DIALOG, onCreated);
	}
	
	public static IHandle createTitleDialog(this OverlayManager mgr, TitleDialogParam param, System.Action<TitleDialog> onCreated)
	{
		// Opens the title dialog on the two-type path.
		return createDialog<TitleDialog, TitleDialogParam>(param, TITLE_DIALOG_PREFAB, onCreated);
	}
	
	public static IHandle createShopAgeInputDialog(this OverlayManager mgr, ShopAgeInputDialogParam param, System.Action<ShopAgeInputDialog> onCreated)
	{
		// The age input dialog and the age confirmation dialog below are created independently.
		// Showing them in order is up to the caller.
		return createDialog<ShopAgeInputDialog, ShopAgeInputDialogParam>(param, SHOP_AGE_INPUT_DIALOG, onCreated);
	}
	public static IHandle createShopAgeConfirmDialog(this OverlayManager mgr, ShopAgeConfirmDialogParam param, System.Action<ShopAgeConfirmDialog> onCreated)
	{
		// Opens the age confirmation dialog on the two-type path.
		return createDialog<ShopAgeConfirmDialog, ShopAgeConfirmDialogParam>(param, SHOP_AGE_CONFIRM_DIALOG, onCreated);
	}
	
	/// <summary>
	/// Create a small display dialog
	/// </summary>
	public static IHandle createCommonDialogConnectingSmall(this OverlayManager mgr,  System.Action<CommonConnectingDisplay> onCreated)
	{
		// Uses createOverlay directly because CommonConnectingDisplay gets no parameter. The
		// callback receives the component exactly as the prefab was set up.
		return createOverlay(COMMON_DIALOG_CONNECTING_SMALL, go => {
			var dlg = go.GetComponent<CommonConnectingDisplay>();
			if (onCreated != null) onCreated(dlg);
		});
	}
	
	public static IHandle createConfirmClanIdDialog(this OverlayManager mgr, ICommonDialogSingleButtonParam param, System.Action<ConfirmClanIdDialog> onCreated)
	{
		// Takes the two-type path with ICommonDialogSingleButtonParam as U, so ConfirmClanIdDialog
		// must be an AbstractDialog<ICommonDialogSingleButtonParam>. onCreated receives it without
		// any cast, unlike the single-button downcast dialogs above.
		return createDialog<ConfirmClanIdDialog, ICommonDialogSingleButtonParam>(param, CONFIRM_CLAN_ID_DIALOG_PREFAB, onCreated);
	}
	
	public static IHandle createInputClanIdDIalog(this OverlayManager mgr, InputDialogParam param, System.Action<InputDialog> onCreated)
	{
		// Uses the same InputDialog component and InputDialogParam as createInputDialog. Only the
		// prefab loaded differs, so init runs the same code for both.
		return createDialog<InputDialog, InputDialogParam>(param, CLAN_INPUT_DIALOG, onCreated);
	}
	
	public static IHandle createClanIdResultDialog(this OverlayManager mgr, ClanIdResultDialogParam param, System.Action<ClanIdResultDialog> onCreated)
	{
		// Opens the clan ID result dialog on the two-type path.
		return createDialog<ClanIdResultDialog, ClanIdResultDialogParam>(param, CLAN_ID_RESULT_DIALOG, onCreated);
	}
	
	public static IHandle createRankersActionResultScrollviewDialog(this OverlayManager mgr, RankersActionResultScrollviewDialogParam param, System.Action<RankersActionResultScrollviewDialog> onCreated)
	{
		// Opens the rankers action result scrollview dialog on the two-type path.
		return createDialog<RankersActionResultScrollviewDialog, RankersActionResultScrollviewDialogParam>(param, RANKERS_ACTION_RESULT_SCROLLVIEW_DIALOG, onCreated);
	}

	public static IHandle createQuestionChoiceDialog(this OverlayManager mgr, QuestionChoiceDialogParam param, System.Action<QuestionChoiceDialog> onCreated)
	{
		// Loads the prefab named by HERO_QUESTIONNAIRE_DIALOG and fetches a QuestionChoiceDialog
		// component from it to initialise. That prefab must carry one.
		return createDialog<QuestionChoiceDialog, QuestionChoiceDialogParam>(param, HERO_QUESTIONNAIRE_DIALOG, onCreated);
	}

	public static IHandle createHeroQuestionnaireResultDialog(this OverlayManager mgr, HeroQuestionnaireResultDialogParam param, System.Action<HeroQuestionnaireResultDialog> onCreated)
	{
		// Opens the questionnaire result dialog on the two-type path.
		return createDialog<HeroQuestionnaireResultDialog, HeroQuestionnaireResultDialogParam>(param, HERO_QUESTIONNAIRE_RESULT_DIALOG, onCreated);
	}

	public static IHandle createHeroResultPrizeDialog(this OverlayManager mgr, HeroResultPrizeDialogParam param, System.Action<HeroResultPrizeDialog> onCreated)
	{
		// The prize dialog and the watch prize dialog below have separate prefabs and parameter
		// classes.
		return createDialog<HeroResultPrizeDialog, HeroResultPrizeDialogParam>(param, HERO_RESULT_PRIZE_DIALOG, onCreated);
	}

	public static IHandle createHeroResultPrizeWatchDialog(this OverlayManager mgr, HeroResultPrizeWacthDialogParam param, System.Action<HeroResultPrizeWacthDialog> onCreated)
	{
		// The type names use the spelling Wacth, and the method name uses Watch. Callers refer to
		// the types as spelled.
		return createDialog<HeroResultPrizeWacthDialog, HeroResultPrizeWacthDialogParam>(param, HERO_RESULT_WATCH_PRIZE_DIALOG, onCreated);
	}

	public static IHandle createTreasureSimpleDispDialog(this OverlayManager mgr, TreasureSimpleDispDialogParam param, System.Action<TreasureSimpleDispDialog> onCreated)
	{
		// Opens the treasure simple display dialog on the two-type path.
		return createDialog<TreasureSimpleDispDialog, TreasureSimpleDispDialogParam>(param, TREASURE_SIMPLE_DISP_DIALOG, onCreated);
	}

	public static IHandle createImageSimpleDispDialog(this OverlayManager mgr, ImageSimpleDispDialogParam param, System.Action<ImageSimpleDispDialog> onCreated)
	{
		// Opens the image simple display dialog on the two-type path.
		return createDialog<ImageSimpleDispDialog, ImageSimpleDispDialogParam>(param, IMAGE_SIMPLE_DISP_DIALOG, onCreated);
	}

	public static IHandle createSerialCodeInputDialog(this OverlayManager mgr, InputDialogParam param, System.Action<SerialCodeInputDialog> onCreated)
	{
		// SerialCodeInputDialog takes InputDialogParam, so it must be an
		// AbstractDialog<InputDialogParam>, the same parameter type as InputDialog.
		return createDialog<SerialCodeInputDialog, InputDialogParam>(param, SERIAL_CODE_INPUT_DIALOG, onCreated);
	}

	/// <summary>
	/// Mirrors createMessageWindow for the tutorial window. The param field is assigned instead of
	/// calling init, so this component is not bound to the AbstractDialog contract.
	/// </summary>
	public static IHandle createTutorialMessageWindow(this OverlayManager mgr, TutorialMessageWindowParam param, System.Action<TutorialMessageWindow> onCreated)
	{
		return createOverlay(TUTORIAL_MESSAGE_WINDOW_PREFAB, go => {
			var window = go.GetComponent<TutorialMessageWindow>();
			// As in createMessageWindow, this assignment comes after Instantiate has returned, so
			// only code running after this point can rely on param.
			window.param = param;
			if (onCreated != null) onCreated(window);
		}); 
	}
	
	public static IHandle createCommonDialogWebView(this OverlayManager mgr, CommonDialogWebViewParam param, System.Action<CommonDialogWebView> onCreated)
	{
		// Opens the web view dialog on the two-type path.
		return createDialog<CommonDialogWebView, CommonDialogWebViewParam>(param, COMMON_DIALOG_WEB_VIEW, onCreated);
	}
	
	public static IHandle createReloadCategorySelectDialog(this OverlayManager mgr, ReloadCategorySelectDialogParam param, System.Action<ReloadCategorySelectDialog> onCreated)
	{
		// Opens the reload category selection dialog on the two-type path.
		return createDialog<ReloadCategorySelectDialog, ReloadCategorySelectDialogParam>(param, RELOAD_CATEGORY_SELECT_DIALOG, onCreated);
	}
	public static IHandle createConfigDialog(this OverlayManager mgr, ConfigDialogParam param, System.Action<ConfigDialog> onCreated)
    {
        // Opens the config dialog on the two-type path.
        return createDialog<ConfigDialog, ConfigDialogParam>(param, CONFIG_DIALOG_PREFAB, onCreated);
    }

	/// <summary>
	/// Display the cash payment confirmation dialog
	/// </summary>
	public static IHandle createBillingStoneConfirmDialog(this OverlayManager mgr, BillingStoneConfirmDialogParam param, System.Action<BillingStoneConfirmDialog> onCreated) {
		// Opens the billing stone confirmation dialog with its own component and parameter class
		// on the two-type path.
		return createDialog<BillingStoneConfirmDialog, BillingStoneConfirmDialogParam>(param, BILLING_STONE_CONFIRM_DIALOG_PREFAB, onCreated);
	}

	/// <summary>
	/// Display the small communication, loading dialog
	/// </summary>
	public static IHandle createCommonDialogLoadingSmall(this OverlayManager mgr, CommonDialogLoadingSmallParam param,  System.Action<CommonDialogLoadingSmall> onCreated) {
		// Unlike createCommonDialogConnectingSmall, this small loading display takes a parameter
		// object and goes through init.
		return createDialog<CommonDialogLoadingSmall, CommonDialogLoadingSmallParam>(param, COMMON_DIALOG_LOADING_SMALL, onCreated);
	}

	/// <summary>
	/// Bind confirmation dialog display
	/// </summary>
	public static IHandle createAccountInviteCodeConfirmDialog(this OverlayManager mgr, AccountInviteCodeConfirmDialogParam param, System.Action<AccountInviteCodeConfirmDialog> onCreated) {
		// Opens the invite code confirmation dialog on the two-type path.
		return createDialog<AccountInviteCodeConfirmDialog, AccountInviteCodeConfirmDialogParam>(param, ACCOUNT_INVITE_CODE_CONFIRM_DIALOG_PREFAB, onCreated);
	}

	/// <summary>
	/// Notice List Dialog display
	/// </summary>
	public static IHandle createNoticeListDialog(this OverlayManager mgr, NoticeListDialogParam param, System.Action<NoticeListDialog> onCreated){
		// Opens the notice list dialog on the two-type path.
		return createDialog<NoticeListDialog, NoticeListDialogParam>(param, NOTICE_LIST_DIALOG, onCreated);
	}

	/// <summary>
	/// The single loading path for every overlay here. It requests the prefab from the MENU_UI_SIDE
	/// pack at "Overlay/" plus the name, with HIGH importance and MIDDLE0 network priority. For
	/// example, "ContinueDialog" becomes "Overlay/ContinueDialog". The handle from loadAsync is
	/// returned unchanged.
	/// </summary>
	private static IHandle createOverlay(string resourceName, System.Action<GameObject> onCreated)
	{
		return SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<GameObject>(PathDef.PACK_TYPE.MENU_UI_SIDE, "Overlay/" + resourceName, prefab => {
			// A null prefab ends the callback quietly. Nothing is instantiated and onCreated is
			// never called, so a caller waiting on the callback receives nothing and no error is
			// raised here.
			if (prefab == null) {
				return;
			}
			
			// Instantiate is called without a parent, so the new object starts at the scene root.
			// Placing it anywhere else is left to the caller's callback.
			var go = UnityEngine.Object.Instantiate(prefab) as GameObject;
			
			// Hands over the raw GameObject. The typed helpers wrap this callback to fetch and
			// configure their component first.
			if (onCreated != null) onCreated(go);
		}, ResourceManager.IMPORTANCE.HIGH, NetworkRequest.PRIORITY.MIDDLE0);
	}

	/// <summary>
	/// T is the component fetched from the prefab and U its parameter type. The constraint T :
	/// AbstractDialog&lt;U&gt; ties them together so init(param) is type-checked.
	/// </summary>
	private static IHandle createDialog<T, U>(U param, string prefabName, System.Action<T> onCreated) where T : AbstractDialog<U> where U : class, IDialogParam
	{
		return createOverlay(prefabName, go => {
				// GetComponent<T> also matches subclasses of T. The three-type overload relies on
				// this when the prefab carries a derived dialog.
				var dlg = go.GetComponent<T>();
				// init runs before the callback, so onCreated always sees a dialog that already
				// holds its parameter. If the prefab is active, this still comes after Awake and
				// OnEnable.
				dlg.init(param);
				if (onCreated != null) onCreated(dlg);
		});
	}
	
	/// <summary>
	/// For prefabs whose component derives from a shared base dialog. T and U are the base dialog
	/// and its parameter type used for lookup and init, and V is the derived type the caller wants.
	/// The constraint V : T makes the downcast legal.
	/// </summary>
	private static IHandle createDialog<T, U, V>(U param, string prefabName, System.Action<V> onCreated) where T : AbstractDialog<U> where U : class, IDialogParam where V : T
	{
		// Passes a non-null lambda to the two-type helper even when onCreated is null. So lookup
		// and init still happen, and only the handoff to the caller is skipped.
		return createDialog<T, U>(param, prefabName, dlg => {
			// The as-cast yields null when the component found is a T but not a V. For example, a
			// scrollview prefab whose single-button component is a plain CommonDialogSingleButton
			// gives the callback null.
			var converted = dlg as V;
			// Null is passed through as is. Callers of the downcast dialogs should be ready for a
			// null argument when the prefab's component type does not match V.
			if (onCreated != null) onCreated(converted);
		});
	}
}
