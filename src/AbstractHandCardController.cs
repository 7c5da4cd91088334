/*
 * Base for the hand-card controller. It collects the hand object's AbstractHandCard children into
 * a dictionary keyed by slot position, then plays frame-in/out, focus-in/out and frame-removal
 * tweens across them, with isEnd… polls reporting when those tweens finish. Focus state is
 * _focusCardIndex and _unfocusCardIndexList, set by subclasses and asserted present in _handCards
 * by the focus methods. It also runs the shuffle button, the B/C equipment buttons, buttons
 * blocked during focus and the card description panel, and reports tutorial timings through
 * addTiming.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// 手札カードコントローラ基底クラス
/// </summary>
public abstract class AbstractHandCardController : AbstractPrefab
{

	//=================================================
	// const定数系
	//=================================================
	/// <summary>レアリティに応じたカードSE</summary>
	protected static readonly Hashtable SE_LIST = new Hashtable() { {CardRarity.NORMAL, SoundDef.SE_COMMON.CARD_NORMAL},
		{CardRarity.RARE, SoundDef.SE_COMMON.CARD_RARE}, {CardRarity.SRARE, SoundDef.SE_COMMON.CARD_RARE},
		{CardRarity.SSRARE, SoundDef.SE_COMMON.CARD_SR}, {CardRarity.URARE, SoundDef.SE_COMMON.CARD_SR}, };

	//=================================================
	// serialize変数群
	//=================================================
	// 手札UIオブジェクト
	[SerializeField]
	protected GameObject _handCardObj = null;

	// カードのシャッフルを行うボタン
	[SerializeField]
	protected GameObject _shuffleButton = null;

	/// <summary>再シャッフルボタンの回転アニメーションを行うPlayer</summary>
	[SerializeField]
	protected UIButtonCustom _shuffleArrow = null;

	/// <summary>再シャッフルボタンのリロードアイコンスプライト</summary>
	[SerializeField]
	protected UISprite _cardReloadIcon = null;

	// 装備B・Cボタン
	[SerializeField]
	protected TweenersPlayer[] _changePosTypeButtonTpl = null;

	//=================================================
	// 変数群
	//=================================================
	// カードのシャッフルを行うコンポーネント
	protected UIButtonCustom _shuffleButtonCustom = null;

	// カードのシャッフル用のボタンのコライダー
	protected BoxCollider _shuffleButtonCollider = null;

	/// <summary>カードフォーカス中に非アクティブにするボタン群(スキル使用ボタンとか)</summary>
	[SerializeField]
	protected UIButtonCustom[] _cardFocusDuringDisableButtons = null;

	/// <summary>リロードアイコンの回転アニメーション処理</summary>
	[SerializeField]
	protected TweenersPlayer _shuffleArrowRotateTpl = null;

	/// <summary>カード説明コントローラ</summary>
	protected DescriptionController _descController = null;

	// 表示しているカードを持っておく用
	protected Dictionary<int, AbstractHandCard> _handCards = new Dictionary<int, AbstractHandCard>();

	// 現在フォーカスしているカードのインデックス
	protected int _focusCardIndex = AbstractHandCard.INVALID_INDEX;

	// フォーカスしていないカードのインデックス
	protected List<int> _unfocusCardIndexList = new List<int>();


	//=================================================
	// 処理系
	//=================================================
	/// <summary>タイミング設定処理</summary>
	/// <param name="timing">チュートリアルのタイミング識別子</param>
	protected abstract void addTiming(TutorialDef.TIMING timing);


	//=================================================
	// プロパティ
	//=================================================
	/// <summary>フォーカスしてるカードの添字へのアクセサ</summary>
	public int focusCardIndex { get { return this._focusCardIndex; } }

	/// <summary>カード説明コントローラのアクセサ</summary>
	public DescriptionController descController { get { return this._descController; } }


	//=================================================
	// 実装
	//=================================================
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="descCtrl">カード説明コントローラ</param>
	public void init(DescriptionController descCtrl) {
		// Without this the description panel stays null and dispCardDesc and undispCardDesc do
		// nothing.
		this._descController = descCtrl;
	}

	/// <summary>
	/// フォーカスしてるカードを取得する
	/// </summary>
	/// <returns>フォーカスしているカード</returns>
	public PossessionCard getFocusCard()
	{
		// Requires a valid focus; call isEnableFocusCard first when the focus may be
		// INVALID_INDEX.
		Sys.assert(this._handCards.ContainsKey(this._focusCardIndex), "Invalid index. : " + this._focusCardIndex);
		return this._handCards[this._focusCardIndex].card;
	}

	/// <summary>
	/// 有効なカードをフォーカスしているかどうか
	/// </summary>
	/// <returns>有効なカードをフォーカスしているかどうか</returns>
	public bool isEnableFocusCard()
	{
		// False for INVALID_INDEX, since setHandCardIndex only adds keys from 0 upward.
		return this._handCards.ContainsKey(this._focusCardIndex);
	}

	/// <summary>
	/// フレームInの終了条件
	/// </summary>
	/// <returns>終了かどうか</returns>
	public bool isEndFrameInCards()
	{
		// Slots without a frame player are skipped, and an empty hand counts as finished.
		foreach (var handCard in this._handCards.Values)
		{
			if (handCard.frameInOutPlayer != null && !handCard.frameInOutPlayer.isStartTweenerListEnded())
				return false;
		}
		return true;
	}

	/// <summary>
	/// フレームOutの終了条件
	/// </summary>
	/// <returns>終了かどうか</returns>
	public bool isEndFrameOutCards()
	{
		foreach (var handCard in this._handCards.Values)
		{
			if (handCard.frameInOutPlayer != null && !handCard.frameInOutPlayer.isEndTweenerListEnded())
				return false;
		}
		return true;
	}

	/// <summary>
	/// カードのフォーカスInの終了条件
	/// </summary>
	/// <returns>終了かどうか</returns>
	public bool isEndFocusInCards()
	{
		// The focused card's focus player and every unfocused card's non-focus player must all
		// have finished their start list; the first one still running makes this false.
		Sys.assert(this._handCards.ContainsKey(this._focusCardIndex), "Not exist key : " + this._focusCardIndex);

		if (!this._handCards[this._focusCardIndex].focusAnimPlayer.isStartTweenerListEnded())
			return false;

		foreach (int index in this._unfocusCardIndexList)
		{
			Sys.assert(this._handCards.ContainsKey(index), "Not exist key : " + index);
			if (!this._handCards[index].notFocusAnimPlayer.isStartTweenerListEnded())
				return false;
		}
		return true;
	}

	/// <summary>
	/// カードのフォーカスOutの終了条件
	/// </summary>
	/// <returns>終了かどうか</returns>
	public bool isEndFocusOutCards()
	{
		Sys.assert(this._handCards.ContainsKey(this._focusCardIndex), "Not exist key : " + this._focusCardIndex);

		// Same rule as isEndFocusInCards, but checks the end lists played by focusOutCards.
		if (!this._handCards[this._focusCardIndex].focusAnimPlayer.isEndTweenerListEnded())
			return false;

		foreach (int index in this._unfocusCardIndexList)
		{
			Sys.assert(this._handCards.ContainsKey(index), "Not exist key : " + index);
			if (!this._handCards[index].notFocusAnimPlayer.isEndTweenerListEnded())
				return false;
		}
		return true;
	}

	/// <summary>
	/// フォーカス時枠外しトウィーンの終了条件
	/// </summary>
	/// <returns>終了かどうか</returns>
	public bool isEndFrameOutFocusCard()
	{
		Sys.assert(this._handCards.ContainsKey(this._focusCardIndex), "Not exist key : " + this._focusCardIndex);
		// Only the focused card is checked; this pairs with frameOutFocusCard, which plays this
		// player's start list.
		if (!this._handCards[this._focusCardIndex].focusFrameOutPlayer.isStartTweenerListEnded())
			return false;

		return true;
	}

	/// <summary>
	/// フォーカス非対象時枠外しトウィーンの終了条件
	/// </summary>
	/// <returns>終了かどうか</returns>
	public bool isEndFrameOutNotFocusCards()
	{
		foreach (int index in this._unfocusCardIndexList)
		{
			Sys.assert(this._handCards.ContainsKey(index), "Not exist key : " + index);
			// Pairs with frameOutNotFocusCards; an empty unfocused list counts as finished.
			if (!this._handCards[index].notFocusFrameOutPlayer.isStartTweenerListEnded())
				return false;
		}
		return true;
	}

	/// <summary>
	/// ボタン表示状態の変更(ダメージ処理が行われてないことが前提)
	/// </summary>
	/// <param name="active">ボタン表示状態</param>
	/// <param name="enable">ボタン反応可能状態</param>
	public void ctlShuffleButtonDisp(bool active, bool enable = true)
	{
		// 表示・非表示切り替え
		setShuffleButtonActive(active);

		// アクティブ状態切り替え
		setShuffleButtonEnabled(enable);
	}

	/// <summary>
	/// 装備B・Cボタンの表示状態の変更
	/// </summary>
	/// <param name="active">表示状態</param>
	public void ctlChangePosTypeButtonDisp(bool active)
	{
		setChangePosTypeButtonActive(active);
	}

	/// <summary>
	/// メインテクスチャがロードし終わっているかどうか
	/// </summary>
	/// <returns>全カードオブジェクトがメインテクスチャをロード終わっていたら true</returns>
	public bool onLoadedMainTex()
	{
		foreach (var card in this._handCards.Values)
		{
			// Null slots and slots with no card are skipped, so only slots that show a card can
			// hold this back.
			if (card != null && card.card != null && !card.onLoadedMainTex())
				return false;
		}
		return true;
	}


	//=================================================
	// 内部処理
	//=================================================
	/// <summary>
	/// カードの初期化処理
	/// </summary>
	protected void initCards()
	{
		foreach (var handCard in this._handCards.Values)
		{
			// Every slot starts hidden at unit scale; frameInCards activates them again.
			handCard.gameObject.SetActive(false);
			handCard.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// 手札カードの配列位置を格納
	/// </summary>
	/// <param name="go">ゲームオブジェクト</param>
	protected void setHandCardIndex(GameObject go)
	{
		Sys.assert(go != null, "gameObject is null.");

		// 手札カードは取得して格納しとく
		int i = 0;
		// Walks direct children in order, and i advances only for children with an
		// AbstractHandCard, so keys run 0..n-1 with no gaps: children card, label, card get keys 0
		// and 1. Dictionary.Add throws on an existing key, so this expects an empty _handCards.
		foreach (Transform handCardTrans in go.transform)
		{
			var handCard = handCardTrans.GetComponent<AbstractHandCard>();
			if (handCard != null)
			{
				handCard.index = i;
				this._handCards.Add(i, handCard);

				// フォーカス対象外にも格納しとく
				if (!this._unfocusCardIndexList.Contains(i))
					this._unfocusCardIndexList.Add(i);
				++i;
			}

			// Every child, with or without a hand card, is hidden here.
			handCardTrans.gameObject.SetActive(false); // たまにうまく取れないバグが再発してるので…
		}
	}


	/// <summary>
	/// シャッフルボタンの初期化処理
	/// </summary>
	protected void initShuffleButton()
	{
		// Must run before setShuffleButtonEnabled, which asserts the UIButtonCustom fetched here;
		// the button ends up hidden.
		Sys.assert(this._shuffleButton != null, "Shuffle Button is null.");

		// コライダー取得
		this._shuffleButtonCollider = this._shuffleButton.GetComponent<BoxCollider>();

		// 使用するコントローラ類をクラス変数に格納
		this._shuffleButtonCustom = this._shuffleButton.GetComponent<UIButtonCustom>();

		// オブジェクトの非アクティブ化
		this._shuffleButton.SetActive(false);
	}

	/// <summary>
	/// 手札カードのフレームインのトゥイーンを再生する
	/// </summary>
	protected void frameInCards()
	{
		SoundManager soundManager = SingletonBaseWithGameObject<SoundManager>.getInstance();
		// The sound and the tutorial timing are issued once per call, before any card is
		// activated.
		soundManager.playSE(SoundDef.SE_COMMON.CARD_CREATE);

		this.addTiming(TutorialDef.TIMING.HAND_CARD_IN_ANIME_END);

		foreach (var handCard in this._handCards.Values)
		{
			// Cards are activated even without a frame player, so those appear with no animation.
			handCard.gameObject.SetActive(true);
			if (handCard.frameInOutPlayer == null) continue;

			handCard.frameInOutPlayer.playStartTweenerList();
		}
	}

	/// <summary>
	/// 手札カードのフレームアウトのトゥイーンを再生する
	/// </summary>
	protected void frameOutCards()
	{
		this.addTiming(TutorialDef.TIMING.HAND_CARD_OUT_ANIME_END);

		foreach (var handCard in this._handCards.Values)
		{
			if (handCard.frameInOutPlayer == null) continue;

			// Only plays the end tweens; cards are not deactivated here.
			handCard.frameInOutPlayer.playEndTweenerList();
		}
	}

	/// <summary>
	/// フォーカスしてるカードをフォーカスインのトゥイーンを再生する
	/// </summary>
	protected void focusInCards()
	{
		Sys.assert(this._handCards.ContainsKey(this._focusCardIndex), "Not exist key : " + this._focusCardIndex);

		this.addTiming(TutorialDef.TIMING.CARD_IN_ANIME_END);

		// Buttons in _cardFocusDuringDisableButtons lose their colliders until focusOutCards turns
		// them back on.
		this.setEnableCardFocusDuringButtons(false);

		this._handCards[this._focusCardIndex].focusAnimPlayer.playStartTweenerList();

		foreach (int index in this._unfocusCardIndexList)
		{
			Sys.assert(this._handCards.ContainsKey(index), "Not exist key : " + index);
			this._handCards[index].notFocusAnimPlayer.playStartTweenerList();
		}
	}

	/// <summary>
	/// フォーカスしてるカードをフォーカスアウトのトゥイーンを再生する
	/// </summary>
	protected void focusOutCards()
	{
		Sys.assert(this._handCards.ContainsKey(this._focusCardIndex), "Not exist key : " + this._focusCardIndex);

		this.addTiming(TutorialDef.TIMING.CARD_OUT_ANIME_END);
		this.setEnableCardFocusDuringButtons(true);

		this._handCards[this._focusCardIndex].focusAnimPlayer.playEndTweenerList();

		foreach (int index in this._unfocusCardIndexList)
		{
			Sys.assert(this._handCards.ContainsKey(index), "Not exist key : " + index);
			this._handCards[index].notFocusAnimPlayer.playEndTweenerList();
		}
	}

	/// <summary>
	/// シャッフルボタンの表示状態の管理
	/// </summary>
	/// <param name="active">表示状態</param>
	protected void setShuffleButtonActive(bool active)
	{
		Sys.assert(this._shuffleButton != null, "Shuffle Button is null.");

		this._shuffleButton.SetActive(active);
	}

	/// <summary>
	/// シャッフルボタンの活性状態の管理
	/// </summary>
	/// <param name="enabled">活性状態</param>
	protected void setShuffleButtonEnabled(bool enabled)
	{
		Sys.assert(this._shuffleButtonCustom != null, "Shuffle Button is null.");
		// The shuffle button component and the arrow component are switched together; the
		// GameObject's active state is left to setShuffleButtonActive.
		this._shuffleButtonCustom.enabled = enabled;

		Sys.assert(this._shuffleArrow != null, "shuffleArrow is null.");
		this._shuffleArrow.enabled = enabled;
	}

	/// <summary>
	/// 説明文を表示
	/// </summary>
	/// <param name="card">表示したいカードの情報</param>
	protected void dispCardDesc(Card card)
	{
		// 説明さんがnullだったら意味ない
		if (this._descController == null) { return; }

		// カードがnullだったら意味ない
		if (card == null) { return; }

		// カードに設定されているデスク情報を渡して表示〜
		Sys.assert(this._descController != null, "Description Controller is null.");
		// Passes the card's desc to the panel; a null panel or null card has already returned with
		// no effect.
		this._descController.dispDescription(card.desc);
	}

	/// <summary>
	/// 説明文を非表示
	/// </summary>
	protected void undispCardDesc()
	{
		// 説明さんがnullだったら意味ない
		if (this._descController == null) { return; }

		Sys.assert(this._descController != null, "Description Controller is null.");
		this._descController.undispDescription();
	}

	/// <summary>
	/// フォーカスしてるカードの枠外しを行う
	/// </summary>
	protected void frameOutFocusCard()
	{
		Sys.assert(this._handCards.ContainsKey(this._focusCardIndex), "Not exist key : " + this._focusCardIndex);

		this.addTiming(TutorialDef.TIMING.CARD_FRAME_OUT_ANIME_END);

		this._handCards[this._focusCardIndex].focusFrameOutPlayer.playStartTweenerList();
	}

	/// <summary>
	/// フォーカスしてないカードの枠外しを行う
	/// </summary>
	protected void frameOutNotFocusCards()
	{
		foreach (int index in this._unfocusCardIndexList)
		{
			Sys.assert(this._handCards.ContainsKey(index), "Not exist key : " + index);
			this._handCards[index].notFocusFrameOutPlayer.playStartTweenerList();
		}
	}

	/// <summary>
	/// カード情報を設定
	/// </summary>
	/// <param name="type">カードの持ち方タイプ</param>
	/// <param name="cards">カード配列</param>
	/// <param name="grade">グレード</param>
	// @brief 置換を行ったり、装備タイプが変化した際などもここで行う
	protected void setCardInfo(MasterCard.TYPE type, PossessionCard[] cards, Nullable<MasterClass.GRADE> grade)
	{
		// Walks the slots in dictionary order with a running index: slot i gets cards[i] while i
		// is below cards.Length, and null after that. A slot is constrained only when it is at or
		// past the character's handCardCount and has no card. With handCardCount 3, five slots and
		// four cards, slots 0–3 show cards unconstrained and slot 4 is empty and constrained.
		int deckCount = cards.Length;
		int index = 0;
		var mine = SingletonBase<DataManager>.getInstance().player.getMine();
		uint handMax = mine.getCurrentPlayerCharacter().handCardCount;
		foreach (var card in this._handCards.Values)
		{
			//handCardMax を超えるカードには制約アイコンを表示
			bool isConstraint = index >= handMax;
			PossessionCard possessionCard = (index < deckCount) ? cards[index] : null;
			card.updateCardInfo(type, possessionCard, isConstraint && possessionCard == null, grade);
			++index;
		}
	}

	/// <summary>
	/// 装備B・Cボタンの表示状態の管理
	/// </summary>
	/// <param name="active">表示状態</param>
	protected void setChangePosTypeButtonActive(bool active)
	{
		Sys.assert(this._changePosTypeButtonTpl != null, "Change PosType Button Tpl is null.");
		// Showing plays the start tweens and hiding plays the end tweens, each from the buttons'
		// current values.
		if (active) { this._changePosTypeButtonTpl.playAllStartWithCurrentValue(); }
		else { this._changePosTypeButtonTpl.playAllEndWithCurrentValue(); }
	}

	/// <summary>
	/// フォーカス演出中に押せなくしておきたいボタンのアクティブ設定
	/// </summary>
	/// <param name="enable">有効状態</param>
	protected void setEnableCardFocusDuringButtons(bool enable)
	{
		Sys.assert(this._cardFocusDuringDisableButtons != null, "cardFocusDuringDisableButtons is null.");
		foreach (var cardButton in this._cardFocusDuringDisableButtons)
		{
			if (cardButton == null) { continue; }
			// Null entries are skipped; only each button's collider is toggled, and its other
			// components are left as they are.
			cardButton.collider.enabled = enable;
		}
	}

	/// <summary>
	/// リロードアイコンを回転させる
	/// </summary>
	protected void rotateReloadIcon()
	{
		Sys.assert(this._shuffleArrowRotateTpl != null, "shuffleArrowRotateTpl is null.");
		// Plays the start list only; nothing here stops or rewinds it.
		this._shuffleArrowRotateTpl.playStartTweenerList();
	}
}
