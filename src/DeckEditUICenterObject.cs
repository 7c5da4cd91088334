/*
 * Deck editing view with two horizontally scrolling card strips: the cards in the current deck
 * ("deck set") and the cards the player owns outside it ("possession"). Each strip is a Package
 * that keeps one uid list per CARD_TYPE and reuses a fixed pool of card objects, rotating them as
 * the scroll start index changes. Pressing a card attaches a floating dummy to it, and a per-frame
 * task previews where it would land. On release, the vertical distance from the start point
 * decides whether the card moves to the other strip, is inserted at the dummy's position, or snaps
 * back. A TaskQueue that runs in Update orders animations, dialogs and deck network updates.
 * Saving rebuilds the player's current deck from the deck-set lists and queues the network update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// コールバック的にメンバ変数に割り当てられる。不使用警告を消す対処。
#pragma warning disable 414

//================================================================================
// View(中央オブジェクト)
//================================================================================
/// <summary>
/// デッキ編集UI(中央オブジェクト)のView
/// </summary>
public class DeckEditUICenterObject : AbstractDeckEditUIObject
{
    /*========================================================================================
     * sub structure
     *========================================================================================*/
    /// <summary>
    /// カードリスト
    /// </summary>
    private class CardUidList : List<uint>
    {
        /// <summary>
        /// カードID指定ソートが行われているか
        /// </summary>
        private bool _isSorted;

        /// <summary>
        /// カード情報取得
        /// </summary>
        private Func<uint, Card> _getCard;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CardUidList(Func<uint, Card> getCard)
        {
            // Keeps the lookup that sort uses to turn each stored uid back into a Card when
            // comparing.
            _getCard = getCard;
        }

        /// <summary>
        /// カードID指定ソートが行われているか
        /// </summary>
        public bool isSorted { get { return _isSorted; } }

        /// <summary>
        /// 追加
        /// </summary>
        public void add(uint card)
        {
            // Every change to the contents clears the sorted flag, so the next sortCard or
            // setCards pass sorts this list again.
            _isSorted = false;
            base.Add(card);
        }

        /// <summary>
        /// 挿入
        /// </summary>
        public void insert(int idx, uint card)
        {
            _isSorted = false;
            base.Insert(idx, card);
        }

        /// <summary>
        /// 排除
        /// </summary>
        public bool remove(uint card)
        {
            // The flag is cleared even when the uid was not in the list and Remove returns false.
            _isSorted = false;
            return base.Remove(card);
        }

        /// <summary>
        /// クリア
        /// </summary>
        public void clear()
        {
            // Clearing leaves _isSorted as it was, so an emptied list keeps its previous flag.
            base.Clear();
        }

        /// <summary>
        /// 任意順によるソート
        /// </summary>
        public void sort(Comparison<Card> compFunc)
        {
            // Each comparison looks up both cards again through _getCard, so every uid in the list
            // must resolve to a Card that the supplied comparison can handle.
            Sort((a, b) => compFunc(_getCard(a), _getCard(b)));
            // Setting the flag after sorting lets sortCard and setCards skip a second sort until
            // add, insert, remove or setDirty clears it.
            _isSorted = true;
        }

        /// <summary>
        /// 汚れを付加
        /// </summary>
        public void setDirty()
        {
            // sortCard calls this on every list when the sort criteria change, so the next
            // setCards pass sorts them again.
            _isSorted = false;
        }
    }

    /// <summary>
    /// 所属先
    /// </summary>
    private enum BELONG
    {
        /// <summary>デッキセット所属</summary>
        DECK_SET,

        /// <summary>所持カード所属</summary>
        POSESSION,
    }

    /// <summary>
    /// カードの種類
    /// </summary>
    public enum CARD_TYPE
    {
        /// <summary>移動</summary>
        MOVE,

        /// <summary><![CDATA[単独(攻)]]></summary>
        SOLO,

        /// <summary>協力(攻)</summary>
        COOP,

        /// <summary>オフェンス(防)</summary>
        SKILL,

        /// <summary>コンバット(防)</summary>
        BURST,
    }

    /// <summary>
    /// デッキカード表示用パッケージ
    /// </summary>
    [Serializable]
    private class Package
    {
        /*========================================================================================
         * members
         *========================================================================================*/
        /// <summary>サイズ調整用コンポーネント</summary>
        [SerializeField]
        private UIWidget _scrollViewSize;

        /// <summary>スクロールビュー</summary>
        [SerializeField]
        private UIScrollView _scrollView;

        /// <summary>スクロールバー</summary>
        [SerializeField]
        private GameObject _scrollBar;

        /// <summary>所属先</summary>
        private BELONG _belong;

        /// <summary>スクロールビュー中の始点</summary>
        private int _scrollStartIdx = 0;

        /// <summary>選択中のカードデータ</summary>
        private Card _selectedCard;

        /// <summary>選択中のカードオブジェクト</summary>
        private DeckEditUICard _selectedCardObj;

        /// <summary>選択中のカードオブジェクトのidx</summary>
        private int _selectedCardIdx = INVALID_CARD_DATA_INDEX;

        /// <summary>カードオブジェクト達</summary>
        private DeckEditUICard[] _cardObjs = new DeckEditUICard[VIEW_CARD_COUNT + 1];

        /// <summary>カードuid達</summary>
        private CardUidList[] _cardUids;

        /// <summary>現在探索中のカードuid群</summary>
        private CardUidList _curCardUids;

        /// <summary>押下フラグ</summary>
        private bool _isPressed;

        /// <summary>並び変え対象を持つパッケージ</summary>
        private Package _target;

        /// <summary>カード情報取得</summary>
        private Func<uint, Card> _getCard;

        /*========================================================================================
         * properties
         *========================================================================================*/
        /// <summary>
        /// 所属先取得
        /// </summary>
        public BELONG belong { get { return _belong; } }

        /// <summary>
        /// サイズ調整用コンポーネント取得
        /// </summary>
        public UIWidget scrollViewSize { get { return _scrollViewSize; } }

        /// <summary>
        /// スクロールビュー取得
        /// </summary>
        public UIScrollView scrollView { get { return _scrollView; } }

        /// <summary>
        /// スクロールビュー中の始点取得
        /// </summary>
        public int scrollStartIdx { get { return _scrollStartIdx; } }

        /// <summary>
        /// 選択中のカードデータ取得
        /// </summary>
        public Card selectedCard { get { return _selectedCard; } }

        /// <summary>
        /// 選択中のカードオブジェクト取得
        /// </summary>
        public DeckEditUICard selectedCardObj { get { return _selectedCardObj; } }

        /// <summary>
        /// 選択中のカードオブジェクトidx取得
        /// </summary>
        public int selectedCardIdx { get { return _selectedCardIdx; } }

        /// <summary>
        /// カードuid達取得
        /// </summary>
        public CardUidList[] cardUids { get { return _cardUids; } }

        /// <summary>
        /// 現在探索中のカード達取得
        /// </summary>
        public CardUidList curCardUids { get { return _curCardUids; } }

        /// <summary>
        /// カードオブジェクト達取得
        /// </summary>
        public DeckEditUICard[] cardObjs { get { return _cardObjs; } }

        /// <summary>
        /// 押下確認
        /// </summary>
        /// <remarks>
        /// 精度は2Touch?程度。
        /// スクロール中は、押下中扱いになってたりする。重要な挙動が紐づくならスクロールチェックもかける。
        /// </remarks>
        public bool isPressed { get { return _isPressed; } set { _isPressed = value; } }

        /// <summary>
        /// 並び変え対象を持つパッケージ
        /// </summary>
        public Package target { get { return _target; } }
        
        /*========================================================================================
         * methods
         *========================================================================================*/
        /// <summary>
        /// 初期化
        /// </summary>
        public void init(BELONG belong, DeckEditUICard deckEditUICardPrefab, CardObject cardObjectPrefab, DeckEditUICard.CallbackPackage callbacks, Package targetPackage, Func<uint, Card> getCard)
        {
            // targetPackage is the opposite strip. onTrigger previews drags in it, and the click
            // handlers move cards into it.
            _belong = belong;
            _target = targetPackage;
            _getCard = getCard;

            //リストの生成
            _cardUids = new CardUidList[EnumExtension.Length<CARD_TYPE>()];
            // Builds one list per CARD_TYPE, indexed by the enum's integer value. get(card)
            // returns the same index, so a card always goes into the list for its type.
            foreach (CARD_TYPE type in EnumExtension.Values<CARD_TYPE>())
            {
                var idx = (int)type;
                _cardUids[idx] = new CardUidList(getCard);
            }

            //カードインスタンス生成
            for (int i = 0; i < _cardObjs.Length; ++i)
            {
                // Builds VIEW_CARD_COUNT + 1 (six) pairs. Each pair is a CardObject plus a
                // DeckEditUICard that wraps it and sits under this strip's scroll view, with the
                // click callbacks supplied by the owner.
                var obj = UnityEngine.Object.Instantiate(cardObjectPrefab.gameObject) as GameObject;
                var cardObject = obj.GetComponent<CardObject>();
                var cardObj = UnityEngine.Object.Instantiate(deckEditUICardPrefab.gameObject) as GameObject;
                var deckEditUICard = cardObj.GetComponent<DeckEditUICard>();
                deckEditUICard.init(cardObject, null, _scrollView.transform, scrollView, callbacks);
                _cardObjs[i] = deckEditUICard;
            }
            // The strip shows the MOVE list until setCurType switches it.
            _curCardUids = _cardUids[(int)CARD_TYPE.MOVE];
        }

        /// <summary>
        /// データクリア
        /// </summary>
        public void clearDatas()
        {
            // Empties every type's list and then redraws. changeScrollViewSize forces
            // dispRangeChange, so every slot is refreshed from the now empty current list.
            foreach (CARD_TYPE type in EnumExtension.Values<CARD_TYPE>())
            {
                var idx = (int)type;
                _cardUids[idx].clear();
            }
            setCardInfo();
            changeScrollViewSize();
        }

        /// <summary>
        /// 所持判定
        /// </summary>
        public bool contains(Card card)
        {
            // get falls back to MOVE for any master type it does not list, so the index is always
            // a valid list index. The assert guards the cast.
            var index = (int)get(card);
            Sys.assert(index > INVALID_CARD_DATA_INDEX && index < _cardUids.Length, "card type error.");

            return _cardUids[index].Contains(card.uid);
        }

        /// <summary>
        /// データ追加
        /// </summary>
        public void addData(Card card)
        {
            var index = (int)get(card);
            Sys.assert(index > INVALID_CARD_DATA_INDEX && index < _cardUids.Length, "card type error.");

            var uids = _cardUids[index];
            // A uid may appear only once in a list. Adding the same card twice trips the assert,
            // which reports the uid and master name.
            Sys.assert(uids.Contains(card.uid) == false, "duplicated card.\n" + card.uid + ":" + card.m.name);
            uids.add(card.uid);

            changeScrollViewSize();
        }

        /// <summary>
        /// Inserts the card's uid at idx in the list for its type. idx must be between 0 and Count;
        /// gestureOperation only calls this with idx below Count. The strip is then resized and
        /// redrawn.
        /// </summary>
        public void insertData(int idx, Card card)
        {
            var index = (int)get(card);
            Sys.assert(index > INVALID_CARD_DATA_INDEX && index < _cardUids.Length, "card type error.");

            var uids = _cardUids[index];
            Sys.assert(uids.Contains(card.uid) == false, "duplicated card.\n" + card.uid + ":" + card.m.name);
            uids.insert(idx, card.uid);

            changeScrollViewSize();
        }

        /// <summary>
        /// データ削除
        /// </summary>
        public void removeData(Card card, bool immediateSizeChange)
        {
            var index = (int)get(card);
            Sys.assert(index > INVALID_CARD_DATA_INDEX && index < _cardUids.Length, "card type error.");

            var uids = _cardUids[index];
            uids.remove(card.uid);

            // gestureOperation passes false so that the strip keeps its width while cards slide.
            // onClickProcess later calls resize once all animations have ended.
            if (immediateSizeChange)
            {
                changeScrollViewSize();
            }
        }

        /// <summary>
        /// 探索するカードを更新
        /// </summary>
        public void setCurType(CARD_TYPE type)
        {
            // Changes which type's list this strip shows, then resizes and fully redraws it for
            // the new count.
            var index = (int)type;
            Sys.assert(index >= 0 && index < _cardUids.Length, "Array index error");
            _curCardUids = _cardUids[index];
            changeScrollViewSize();
        }

        /// <summary>
        /// カードのオブジェクト吸着を選択
        /// </summary>
        public bool selectObj(DeckEditUICard cardObj, bool force = false)
        {
            // A null object selects nothing and reports false. Otherwise only the object reference
            // is stored and the card data is left alone.
            if (cardObj == null)
            {
                return false;
            }

            _selectedCardObj = cardObj;
            return true;
        }

        /// <summary>
        /// カードを選択
        /// </summary>
        public void select(DeckEditUICard cardObj, bool force = false)
        {
            if (selectObj(cardObj, force) == false)
            {
                return;
            }
            _selectedCard = cardObj.cardData;
            // IndexOf returns -1 when the card is not in this strip's current list. The index is
            // then set to Count, one past the last card.
            _selectedCardIdx = curCardUids.IndexOf(cardObj.cardData.uid);
            //選択カードの所属がない場合はbelongが向こうに在る事を想定(問題がある場合はエラーを吐いてもらって仕様整理)
            if (_selectedCardIdx == INVALID_CARD_DATA_INDEX)
            {
                _selectedCardIdx = curCardUids.Count;
            }
        }

        /// <summary>
        /// オブジェクト選択解除
        /// </summary>
        public bool unSelectObj(DeckEditUICard cardObj=null, bool force = false)
        {
            // Both paths return true, so unSelect always goes on to clear the selected card and
            // index.
            _selectedCardObj = null;

            if (cardObj == null)
            {
                return true;
            }

            return true;
        }

        /// <summary>
        /// 選択解除
        /// </summary>
        public void unSelect(DeckEditUICard cardObj = null, bool force = false)
        {
            if (unSelectObj(cardObj, force) == false)
            {
                return;
            }

            _selectedCard = null;
            _selectedCardIdx = INVALID_CARD_DATA_INDEX;
        }

        /// <summary>
        /// 選択解除(オブジェクトの再生成時用)
        /// </summary>
        public void resetSelect()
        {
            // Clears the data and object selection together without going through unSelectObj.
            // setCards uses this when the slots are about to show different cards.
            _selectedCard = null;
            _selectedCardObj = null;
            _selectedCardIdx = INVALID_CARD_DATA_INDEX;
        }

        /// <summary>
        /// 表示カード変更
        /// </summary>
        public void dispRangeChange(bool force = false)
        {
            if (this.curCardUids == null)
            {
                return;
            }

            // The start index follows the scroll bar, scaled by how far the strip can scroll. For
            // example, with 12 cards max is 7, and a bar value of 0.5 gives (int)3.5 = 3. With
            // five or fewer cards max is 0 and the start stays 0.
            var cardCount = _curCardUids.Count;
            var max = Math.Max(cardCount, VIEW_CARD_COUNT) - VIEW_CARD_COUNT;
            var startIndex = Math.Min((int)(scrollView.horizontalScrollBar.value * max), max);
            var diffScroll = startIndex - this.scrollStartIdx;
            // Without force, nothing happens unless the start index has changed since the last
            // redraw.
            if (force == false && diffScroll == 0)
            {
                return;
            }

            // Shallow copy of the slot array, so the rotation below reads the old order while it
            // rewrites cardObjs.
            var dummyPackage = cardObjs.Clone() as DeckEditUICard[];
            var arrayLength = cardObjs.Length;
            for (int i = 0; i < cardObjs.Length; ++i)
            {
                //イベント順外し対応
                var arrayIndex = ((i + diffScroll + arrayLength) % arrayLength + arrayLength) % arrayLength;

                var tobj = dummyPackage[arrayIndex];
                cardObjs[i] = tobj;

                var index = startIndex + i;
                var cardCount2 = curCardUids.Count;
                // Slots past the end of the list get uid 0, which getCard turns into null. The
                // second argument tells the object whether its index holds a real card.
                var cardUid = index < cardCount2 ? curCardUids[index] : 0U;

                tobj.setCardInfo(_getCard(cardUid), index < cardCount);

                // An object being dragged keeps its current place. All others jump to index × 182
                // in scroll-view space, for example index 3 goes to x = 546.
                if (tobj.isDrag == false)
                {
                    tobj.forceMove(new Vector3(index * CARD_ALIGNMENT_WIDTH, 0));
                }
            }
            _scrollStartIdx = startIndex;

            // The scroll bar is shown only when the list has more cards than the five visible
            // slots.
            _scrollBar.gameObject.SetActive(_curCardUids.Count > VIEW_CARD_COUNT);
        }

        /// <summary>
        /// 座標リセット
        /// </summary>
        public void resetPosition()
        {
            // Sends every object toward local zero and resets the NGUI scroll view, so the strip
            // starts from its leftmost position before a type change.
            foreach (var obj in cardObjs)
            {
                obj.move(Vector3.zero);
            }
            _scrollView.ResetPosition();
        }

        /// <summary>
        /// カード情報更新
        /// </summary>
        /// <remarks>dispRangeChange時と推定できる為、dispRangeChange処理の分割ができる</remarks>
        public void setCardInfo()
        {
            // Refreshes the card shown in each slot in the current slot order, starting at
            // scrollStartIdx, without rotating the pool or moving anything. Slots past the end get
            // uid 0, which becomes a null card.
            var index = this.scrollStartIdx;
            var arrayLength = this.curCardUids.Count;
            foreach (var obj in this.cardObjs)
            {
                var count = index < this.curCardUids.Count ? this.curCardUids[index] : 0U;
                obj.setCardInfo(_getCard(count), index<arrayLength);

                ++index;
            }
        }

        /// <summary>
        /// _cardObjs内のカード位置に対応する_cardDataの配列添字を取得
        /// </summary>
        public int findCardDataIndex(DeckEditUICard cardObj)
        {
            // Maps a pool object to a data index as scrollStartIdx plus its slot. For example,
            // slot 2 with start 4 gives 6. Returns -1 if the object is not in this strip's pool.
            int idx = INVALID_CARD_DATA_INDEX;
            for (int i = 0; i < this.cardObjs.Length; ++i)
            {
                if (cardObj == this.cardObjs[i])
                {
                    idx = this.scrollStartIdx + i;
                    break;
                }
            }
            return idx;
        }

        /// <summary>
        /// 現在表示スロットの位置にカードオブジェクトを並び直す
        /// </summary>
        public void reposition(bool isForce = false)
        {
            // Chooses forceMove or move, then lines every slot up at (scrollStartIdx + slot) ×
            // 182.
            var move = isForce
                ? new Action<DeckEditUICard, Vector3>((card, to) => { card.forceMove(to); })
                : new Action<DeckEditUICard, Vector3>((card, to) => { card.move(to); });
            var index = this.scrollStartIdx;
            foreach (var obj in this.cardObjs)
            {
                move(obj, new Vector3(CARD_ALIGNMENT_WIDTH * (index), 0, 0));
                ++index;
            }
        }

        /// <summary>
        /// ソート
        /// </summary>
        public void sort(CARD_TYPE type, Comparison<Card> comp)
        {
            // The selected card's uid is recorded before sorting so that the selection can be
            // found again after the order changes.
            if (this.curCardUids == null)
            {
                return;
            }
            //選択対象をソートでずらしても追従
            uint selectedCard = 0;
            if(selectedCardIdx!=INVALID_CARD_DATA_INDEX)
            {
                Sys.assert(selectedCardIdx > INVALID_CARD_DATA_INDEX && selectedCardIdx < curCardUids.Count, "selectedIdx range error");
                selectedCard = curCardUids[selectedCardIdx];
            }


            var index = (int)type;
            // Sorts the list for the given type, which may differ from curCardUids if setCurType
            // has not yet been called for that type.
            var target = cardUids[index];
            //元の並びを、カード番号順へ昇順ソートします
            var sortEnabeles = (Hashtable)CardSortOrder.SORT_FUNCS[CardSortOrder.SORT_CATEGORY.ID];
            // First sorts by card id as a baseline using the ID/GREATER comparison. The requested
            // comparison is then applied on top of that order.
            target.sort((Comparison<Card>)sortEnabeles[CardSortOrder.SORT_ORDER.GREATER]);

            //表示対象のソートを行います
            Sys.assert(DeckEditUICenterObject.SORT_ENABLES.ContainsKey(type), "Not defined " + type);
            // SORT_ENABLES is only asserted to contain the type. The comparison itself was already
            // chosen by sortFunc.
            target.sort(comp);

            //選択対象を再度選び直す
            if (selectedCardIdx != INVALID_CARD_DATA_INDEX)
            {
                // Searches for the remembered uid and updates the index. If the uid is not found,
                // the old index stays.
                for (int i = 0; i < curCardUids.Count; ++i)
                {
                    if(curCardUids[i] == selectedCard)
                    {
                        _selectedCardIdx = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// スクロール処理
        /// </summary>
        /// <param name="move">移動量[-1~1]</param>
        public void scroll(float move)
        {
            // A zero speed, which is what SCROLL_STOP holds, does nothing, so Update can call this
            // every frame.
            if (move == 0)
            {
                return;
            }

            //移動上限に合わせて移動量調整
            var count = this._curCardUids.Count;
            // Computes the scroll limits from the card count. With 12 cards and zero softness,
            // scrollMin = 455, leftMax = -2184 + 455 + 91 = -1638 and rightMax = -455 + 91 = -364.
            Vector2 softness = scrollView.panel.clipSoftness;
            float UV_OFFSET = 91;
            float scrollMin = VIEW_CARD_COUNT * UV_OFFSET;
            float leftMax = -count * CARD_ALIGNMENT_WIDTH + scrollMin + UV_OFFSET - softness.x;
            float rightMax = -scrollMin + UV_OFFSET - softness.x;
            float cur = this.scrollView.transform.localPosition.x;
            
            // Positive movement is applied only while the view is at or right of leftMax, and
            // negative movement only while it is at or left of rightMax. Any other press is
            // ignored.
            if ((cur >= leftMax && 0 < move) || (cur <= rightMax && move < 0))
            {
                this.scrollView.Scroll(move);
            }
        }

        /// <summary>
        /// 演出終了判定
        /// </summary>
        public bool isAnimEnded()
        {
            // Inactive (hidden) objects are skipped. The result is false as soon as an active
            // object reports that its playback has not ended.
            foreach (var obj in _cardObjs)
            {
                if (!obj.gameObject.activeSelf)
                {
                    continue;
                }
                if (!obj.isEndPlay())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// サイズ変更
        /// </summary>
        public void resize()
        {
            changeScrollViewSize();
        }

        /// <summary>
        /// Maps a card's master type to a strip list. BATTLE cards are split by battleCardType. Any
        /// type not listed, including an unlisted battle subtype, stays MOVE. battleCard is only
        /// read in the BATTLE branch, where the cast is expected to succeed.
        /// </summary>
        private CARD_TYPE get(Card card)
        {
            var type = CARD_TYPE.MOVE;
            var battleCard = card.m as MasterBattleCard;
            switch (card.m.type)
            {
                case MasterCard.TYPE.MOVE:
                    type = CARD_TYPE.MOVE;
                    break;
                case MasterCard.TYPE.SOLO:
                    type = CARD_TYPE.SOLO;
                    break;
                case MasterCard.TYPE.COOP:
                    type = CARD_TYPE.COOP;
                    break;
                case MasterCard.TYPE.BATTLE:
                    switch(battleCard.battleCardType)
                    {
                        case MasterBattleCard.BATTLE_CARD_TYPE.SKILL:
                            type = CARD_TYPE.SKILL;
                            break;
                        case MasterBattleCard.BATTLE_CARD_TYPE.BURST:
                            type = CARD_TYPE.BURST;
                            break;
                    }
                    break;
            }
            return type;
        }

        private void changeScrollViewSize()
        {
            // The width is never smaller than five card widths. Three cards give 182 × 5 = 910,
            // and eight give 1456. A forced redraw follows so the slots match the new count.
            _scrollViewSize.width = (int)(CARD_ALIGNMENT_WIDTH * Mathf.Max(_curCardUids.Count, VIEW_CARD_COUNT));
            this.dispRangeChange(true);
        }
    }

    /*========================================================================================
     * enum
     *========================================================================================*/
    /*========================================================================================
     * constance
     *========================================================================================*/
    /// <summary>
    /// カードオブジェクトのプレハブ名
    /// </summary>
    private const string PREFAB_NAME_CARD = "DeckEditUICard";

    /// <summary>
    /// カード個別情報を表示しない閾値
    /// </summary>
    private const int HIDE_CARD_THRESHOLD = VIEW_CARD_COUNT + 4;

    /// <summary>
    /// 存在数
    /// </summary>
    private const int VIEW_CARD_COUNT = 5;

    /// <summary>
    /// カードオブジェクト数
    /// </summary>
    private const int CARD_OBJ_COUNT = 6;

    /// <summary>
    /// カード配置基準幅
    /// </summary>
    private const float CARD_ALIGNMENT_WIDTH = 182.0f;

    /// <summary>
    /// 初期位置補正幅
    /// </summary>
    private const float CARD_EFFECT_ADD_WIDTHHALF = (182.0f - 182.0f) / 2;

    /// <summary>
    /// ジェスチャー判定を行うフリック量
    /// </summary>
    private const float CARD_GESTURE_THRESHOLD = 40.0f;

    /// <summary>
    /// カード情報ダイアログを起動するジェスチャー判定を行う移動量単位
    /// </summary>
    private const float CARD_INFO_DIALOG_GESTURE_THRESHOLD = 0.05f;

    /// <summary>
    /// 操作に移行するフリック量(move系操作)
    /// </summary>
    private const float GESTURE_OPERATION_THRESHOLD = 0.4f;

    /// <summary>
    /// 無効な添字
    /// </summary>
    private const int INVALID_CARD_DATA_INDEX = -1;

    /// <summary>
    /// カード並び深度
    /// </summary>
    private const int FLOAT_CARD_DEPTH_BASE = 30;

    /// <summary>
    /// スクロール停止時の移動量
    /// </summary>
    private const float SCROLL_STOP = 0;

    /// <summary>
    /// スクロールボタン押下時の右側スクロール量
    /// </summary>
    private const float SCROLL_RIGHT = SCROLL_STOP + 0.2f;

    /// <summary>
    /// スクロールボタン押下時の左側スクロール量
    /// </summary>
    private const float SCROLL_LEFT = SCROLL_STOP - 0.2f;

    /// <summary>
    /// デフォルトのソート方法:
    /// 取得順
    /// </summary>
    private const CardSortOrder.SORT_CATEGORY DEFAULT_SORT_CATEGORY = CardSortOrder.SORT_CATEGORY.GET;

    /// <summary>
    /// デフォルトのソート順:
    /// 降順
    /// </summary>
    private const CardSortOrder.SORT_ORDER DEFAULT_SORT_ORDER = CardSortOrder.SORT_ORDER.LESS;

    /// <summary>
    /// 本データでは所持していないカード群
    /// </summary>
    private static readonly List<uint> DEFAULT_CARD_LIST = new List<uint>();

    /// <summary>
    /// ソートカテゴリの選択可否をカードの種類ごとに設定
    /// </summary>
    private static readonly Hashtable SORT_ENABLES = new Hashtable{
        { CARD_TYPE.MOVE, new EnumBit32<CardSortOrder.SORT_CATEGORY>(
            CardSortOrder.SORT_CATEGORY.ID,
            CardSortOrder.SORT_CATEGORY.NAME,
            CardSortOrder.SORT_CATEGORY.RARITY,
            CardSortOrder.SORT_CATEGORY.RELOAD
        )},
        { CARD_TYPE.SOLO, new EnumBit32<CardSortOrder.SORT_CATEGORY>(
            CardSortOrder.SORT_CATEGORY.ID,
            CardSortOrder.SORT_CATEGORY.NAME,
            CardSortOrder.SORT_CATEGORY.RARITY,
            CardSortOrder.SORT_CATEGORY.RELOAD
        )},
        { CARD_TYPE.COOP, new EnumBit32<CardSortOrder.SORT_CATEGORY>(
            CardSortOrder.SORT_CATEGORY.ID,
            CardSortOrder.SORT_CATEGORY.NAME,
            CardSortOrder.SORT_CATEGORY.RARITY,
            CardSortOrder.SORT_CATEGORY.RELOAD
        )},
        { CARD_TYPE.SKILL, new EnumBit32<CardSortOrder.SORT_CATEGORY>(
            CardSortOrder.SORT_CATEGORY.ID,
            CardSortOrder.SORT_CATEGORY.NAME,
            CardSortOrder.SORT_CATEGORY.RARITY,
            CardSortOrder.SORT_CATEGORY.RELOAD
        )},
        { CARD_TYPE.BURST, new EnumBit32<CardSortOrder.SORT_CATEGORY>(
            CardSortOrder.SORT_CATEGORY.ID,
            CardSortOrder.SORT_CATEGORY.NAME,
            CardSortOrder.SORT_CATEGORY.RARITY,
            CardSortOrder.SORT_CATEGORY.RELOAD
        )},
    };

    /*========================================================================================
     * inspector members
     *========================================================================================*/
    /// <summary>キャラクタ名を表示するUILabel</summary>
    [SerializeField]
    private UILabel _curCharaName;

    /// <summary>デッキ名を表示するUILabel</summary>
    [SerializeField]
    private UILabel _curDeckName;

    /// <summary>
    /// Shows the deck-set MOVE count, right-aligned in three characters by setCardCountLabel. Start
    /// blanks it and asserts it is assigned, as it does for the four labels below.
    /// </summary>
    [SerializeField]
    private UILabel _moveCardLabel = null;

    /// <summary>
    /// Shows the deck-set SOLO count.
    /// </summary>
    [SerializeField]
    private UILabel _soloCardLabel = null;

    /// <summary>
    /// Shows the deck-set COOP count.
    /// </summary>
    [SerializeField]
    private UILabel _coopCardLabel = null;

    /// <summary>
    /// Shows the deck-set SKILL count.
    /// </summary>
    [SerializeField]
    private UILabel _skillCardLabel = null;

    /// <summary>
    /// Shows the deck-set BURST count.
    /// </summary>
    [SerializeField]
    private UILabel _burstCardLabel = null;

    /// <summary>ソートの表示を行うUILabel</summary>
    [SerializeField]
    private UILabel _sortOption;

    /// <summary>デッキカード表示用パッケージの配列</summary>
    [SerializeField]
    private Package[] _packages = new Package[EnumExtension.Length<BELONG>()];

    /// <summary>デッキカードUIのプレハブ</summary>
    [SerializeField]
    private DeckEditUICard _deckEditUICardPrefab;

    /// <summary>セットスクロールボタンコンポーネント(left)</summary>
    [SerializeField]
    private EventNotificationButton _setLeftButton;

    /// <summary>セットスクロールボタンコンポーネント(right)</summary>
    [SerializeField]
    private EventNotificationButton _setRightButton;

    /// <summary>所持スクロールボタンコンポーネント(left)</summary>
    [SerializeField]
    private EventNotificationButton _posLeftButton;

    /// <summary>所持スクロールボタンコンポーネント(right)</summary>
    [SerializeField]
    private EventNotificationButton _posRightButton;

    /// <summary>カードオブジェクト用プレハブ</summary>
    [SerializeField]
    private CardObject _cardObjectPrefab;

    /// <summary>
    /// One button per CARD_TYPE, indexed by enum value. setCards toggles which one is selected, and
    /// Start asserts that the length matches.
    /// </summary>
    [SerializeField]
    private UIButtonCustom[] _categoryButtons = new UIButtonCustom[EnumExtension.Length<CARD_TYPE>()];

    /*========================================================================================
     * members
     *========================================================================================*/
    /// <summary>タスクキュー</summary>
    private TaskQueue _taskQ = new TaskQueue();

    /// <summary>プレイヤー情報管理用</summary>
    private Player _player;

    /// <summary>開始時に選択されていたキャラクターのID</summary>
    private uint _startCharacterId;

    /// <summary>表示カードのカテゴリ</summary>
    private CARD_TYPE _curType = CARD_TYPE.MOVE;

    /// <summary>カード選択吸着物</summary>
    private CardObject _curSelectCardDummy;

    /// <summary>カード選択吸着物の追尾処理</summary>
    private GOTracker _curSelectCardDummyTracking;

    /// <summary>カードの選択時における上下選択基準座標</summary>
    private Vector3 _curSelectBasePos = Vector3.zero;

    /// <summary>カードセットのスクロール移動量</summary>
    private float _setScrollMove;

    /// <summary>所持カードのスクロール移動量</summary>
    private float _posScrollMove;

    /// <summary>デッキ編集UIのインスタンス</summary>
    private DeckEditUI _ui;

    /// <summary>クリック時のソート基準</summary>
    private CardSortOrder.SORT_CATEGORY? _sortCategory;

    /// <summary>クリック時のソート基準</summary>
    private CardSortOrder.SORT_ORDER? _sortOrder;

    /// <summary>長押し時のクリック 封印処理</summary>
    private bool _isLongPressed = false;

    /*========================================================================================
     * properties
     *========================================================================================*/
    /// <summary>
    /// インデックス用
    /// (セットスクロールパッケージアクセス用)
    /// </summary>
    private static int deckSet { get { return (int)BELONG.DECK_SET; } }

    /// <summary>
    /// インデックス用
    /// (所持パッケージアクセス用)
    /// </summary>
    private static int posession { get { return (int)BELONG.POSESSION; } }

    /*========================================================================================
     * public methods
     *========================================================================================*/
    /// <summary>
    /// initialize
    /// </summary>
    public void init(DeckEditUI ui)
    {
        // The character that is current at entry is remembered so end() can restore it after deck
        // selection or network tasks have switched it.
        _ui = ui;
        _player = SingletonBase<DataManager>.getInstance().player.getMine();
        _startCharacterId = _player.currentCharacterId;

        //カードオブジェクト生成: 処理負担の見直し
        instantiateCardObject();

        // Each package gets the other as its target and its own click handler, so releasing a card
        // moves it toward the opposite strip. Both share viewCardInfo for long presses.
        _packages[deckSet].init(BELONG.DECK_SET, _deckEditUICardPrefab, _cardObjectPrefab,
            new DeckEditUICard.CallbackPackage(onTriggerSet, onClickSetCard, viewCardInfo),
            _packages[posession], getCard
        );
        _packages[posession].init(BELONG.POSESSION, _deckEditUICardPrefab, _cardObjectPrefab,
            new DeckEditUICard.CallbackPackage(onTriggerPos, onClickPosCard, viewCardInfo),
            _packages[deckSet], getCard
        );

        //現在のデッキの取得
        var charaId = _player.currentCharacterId;
        var deckId = _player.getCurrentPlayerCharacter().curDeckId;

        // Clears any selected object in both strips before the first deck is loaded.
        _packages[deckSet].unSelectObj();
        _packages[posession].unSelectObj();

        // All category buttons start unselected. The setCards task later selects the one for
        // _curType.
        foreach (var button in _categoryButtons)
        {
            button.selected = false;
        }

        //デッキ選択
        selectDeck(charaId, deckId);

        //ソート
        sortCard(category: DEFAULT_SORT_CATEGORY, order: DEFAULT_SORT_ORDER);

        // The scroll speed set here is applied every frame in Update. Pressing sets it, releasing
        // or dragging off the button stops it, and dragging back on resumes it.
        _setLeftButton.onPress.Add((isPress) =>
        {
            _setScrollMove = isPress ? SCROLL_LEFT : SCROLL_STOP;
        });
        _setLeftButton.onDragOut.Add(() =>
        {
            _setScrollMove = SCROLL_STOP;
        });
        _setLeftButton.onDragOver.Add(() =>
        {
            _setScrollMove = SCROLL_LEFT;
        });
        _setRightButton.onPress.Add((isPress) =>
        {
            _setScrollMove = isPress ? SCROLL_RIGHT : SCROLL_STOP;
        });
        _setRightButton.onDragOut.Add(() =>
        {
            _setScrollMove = SCROLL_STOP;
        });
        _setRightButton.onDragOver.Add(() =>
        {
            _setScrollMove = SCROLL_RIGHT;
        });

        // Same press and drag wiring for the possession strip's buttons, driving _posScrollMove.
        _posLeftButton.onPress.Add((isPress) =>
        {
            _posScrollMove = isPress ? SCROLL_LEFT : SCROLL_STOP;
        });
        _posLeftButton.onDragOut.Add(() =>
        {
            _posScrollMove = SCROLL_STOP;
        });
        _posLeftButton.onDragOver.Add(() =>
        {
            _posScrollMove = SCROLL_LEFT;
        });
        _posRightButton.onPress.Add((isPress) =>
        {
            _posScrollMove = isPress ? SCROLL_RIGHT : SCROLL_STOP;
        });
        _posRightButton.onDragOut.Add(() =>
        {
            _posScrollMove = SCROLL_STOP;
        });
        _posRightButton.onDragOver.Add(() =>
        {
            _posScrollMove = SCROLL_RIGHT;
        });
    }

    /// <summary>
    /// 終了
    /// </summary>
    public override void end()
    {
        // Puts back the character that was current when editing started, then force-ends
        // everything still queued.
        _player.setCurrentCharacterId(_startCharacterId);

        _taskQ.forceEnd();
    }

    /// <summary>
    /// スクロールビューの中でのインデックスを変化させる
    /// </summary>
    public void changeValueSet()
    {
        // Redraws the deck-set strip only if its start index has moved.
        _packages[deckSet].dispRangeChange();
    }
    /// <summary>
    /// Redraws the possession strip only if its start index has moved.
    /// </summary>
    public void changeValuePossession()
    {
        _packages[posession].dispRangeChange();
    }

    /*========================================================================================
     * callbacks
     *========================================================================================*/
    //CARD_TYPE.MOVE
    public void onClickMove()
    {
        // selectCardType is passed as the first delegate and no second action is given.
        // selectCardType does its work itself and returns false when the type is unchanged or the
        // queue is busy.
        UIInteractionUtils.clickIconButtonProc(
            () => selectCardType(CARD_TYPE.MOVE),
            null
        );
    }

    //CARD_TYPE.SOLO
    public void onClickSolo()
    {
        UIInteractionUtils.clickIconButtonProc(
            () => selectCardType(CARD_TYPE.SOLO),
            null
        );
    }

    //CARD_TYPE.COOP
    public void onClickCoop()
    {
        UIInteractionUtils.clickIconButtonProc(
            () => selectCardType(CARD_TYPE.COOP),
            null
        );
    }

    //CARD_TYPE.SKILL
    public void onClickSkill()
    {
        UIInteractionUtils.clickIconButtonProc(
            () => selectCardType(CARD_TYPE.SKILL),
            null
        );
    }

    //CARD_TYPE.BURST
    public void onClickBurst()
    {
        UIInteractionUtils.clickIconButtonProc(
            () => selectCardType(CARD_TYPE.BURST),
            null
        );
    }

    //SELECT_DECK
    public void onClickDeckSelect()
    {
        // Runs only when the queue is empty. With unsaved edits, a save prompt comes first, and
        // both the yes and no paths then open the deck select dialog.
        UIInteractionUtils.clickIconButtonProc(
            () => _taskQ.isEmpty,
            () =>
            {
                if (_ui.isEdited)
                {
                    createSaveConfirmDialog(createDeckSelectDialog, createDeckSelectDialog);
                }
                else
                {
                    createDeckSelectDialog();
                }
            }
        );
    }

    //MENU_SORT
    public void onClickSort()
    {
        // addSortDialogTasks fills the batch and returns false if the queue is busy. The second
        // delegate hands the filled batch to _taskQ.
        var tasks = new TaskSystem.Tasks();
        UIInteractionUtils.clickIconButtonProc(
            () => addSortDialogTasks(tasks),
            () => _taskQ.add(tasks)
        );
    }

    //RECOMMEND
    public void onClickRecommend()
    {
        var tasks = new TaskSystem.Tasks();
        UIInteractionUtils.clickIconButtonProc(
            () => addRecommendDialogTasks(tasks),
            () => _taskQ.add(tasks)
        );
    }

    //SAVE
    public void onClickSave()
    {
        UIInteractionUtils.clickIconButtonProc(
            () => _taskQ.isEmpty,
            () =>
            {
                // The yes button queues the save through addSaveTasks. The no button has no
                // callback.
                var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
                var param = new CommonDialogDoubleButtonParam();
                param.titleLabel = masterLocale.get(LocaleDef.COMMON.SCD009).msg;
                param.contentLabel = masterLocale.get(LocaleDef.COMMON.SCD010).msg;
                param.rightButton.label = masterLocale.get(LocaleDef.COMMON.YES).msg;
                param.rightButton.callback = () => { addSaveTasks(_taskQ); };
                param.leftButton.label = masterLocale.get(LocaleDef.COMMON.NO).msg;
                _taskQ.add(new GameMainWaitDialogTask(param));
            }
        );
    }

    //SELL
    public void onClickSell()
    {
        UIInteractionUtils.clickIconButtonProc(
            () => _taskQ.isEmpty,
            () =>
            {
                // Only the currently shown type's lists are offered for sale. Deck-set cards are
                // always flagged true. Each possession card is flagged by whether its uid appears
                // in the list getAllDeckCardUids builds with a predicate matching the current
                // character and deck.
                var charaId = _player.currentCharacterId;
                var deckId = _player.getCurrentPlayerCharacter().curDeckId;
                var param = new CardSaleDialogParam(new Action(() =>
                {
                    onEndCardSell();
                }));


                //デッキ編集用基データ
                var allDeckUids = _player.getAllDeckCardUids((uint cId, int dId) =>
                {
                    return cId == charaId && dId == deckId;
                });
                _packages[deckSet].curCardUids.ForEach((uid) =>
                {
                    param.cards.Add(new ScrollSaleCardIcon.SaleCard(getCard(uid), true));
                });
                _packages[posession].curCardUids.ForEach((uid) =>
                {
                    param.cards.Add(new ScrollSaleCardIcon.SaleCard(getCard(uid), allDeckUids.Contains(uid)));
                });

                _taskQ.add(new GameMainWaitDialogTask(param));
            }
        );
    }

    //UNION_BASE
    public void onClickUnionBase()
    {
        // With unsaved edits, a save prompt is shown and both of its buttons go to the union base.
        // Otherwise the move happens directly.
        UIInteractionUtils.clickSwitchButtonProc(
            () => _ui.isEdited,
            () =>
            {
                createSaveConfirmDialog(_ui.moveToUnionBase, _ui.moveToUnionBase);
            },
            () =>
            {
                _ui.moveToUnionBase();
            }
        );
    }

    /// <summary>
    /// パラメータ設定
    /// </summary>
    public override void setParam(AbstractPrefabParam prefabParam)
    {
        // Any other parameter type is ignored.
        var param = prefabParam as DeckEditUICenterObjectParam;
        if (param == null)
        {
            return;
        }

        this.transform.localPosition = param.localPosition;
    }

    /*========================================================================================
     * private methods
     *========================================================================================*/
    private void Start()
    {
        // Checks that every inspector reference is assigned and that there is one category button
        // per card type, then blanks all labels until a deck is loaded.
        Sys.assert(_curCharaName != null, "curCharaName is null.");
        Sys.assert(_curDeckName != null, "curDeckName is null.");
        Sys.assert(_moveCardLabel != null, "moveCardLabel is null.");
        Sys.assert(_soloCardLabel != null, "soloCardLabel is null.");
        Sys.assert(_coopCardLabel != null, "coopCardLabel is null.");
        Sys.assert(_skillCardLabel != null, "skillCardLabel is null.");
        Sys.assert(_burstCardLabel != null, "burstCardLabel is null.");
        Sys.assert(_sortOption != null, "sortOption is null.");
        Sys.assert(_setLeftButton != null, "posLeftButton is null.");
        Sys.assert(_setRightButton != null, "posRightButton is null.");
        Sys.assert(_posLeftButton != null, "setLeftButton is null.");
        Sys.assert(_posRightButton != null, "setRightButton is null.");
        Sys.assert(_categoryButtons != null, "buttons is null.");
        Sys.assert(_categoryButtons.Length == EnumExtension.Length<CARD_TYPE>(), "buttons size error");

        _curCharaName.text = string.Empty;
        _curDeckName.text = string.Empty;

        _moveCardLabel.text = string.Empty;
        _soloCardLabel.text = string.Empty;
        _coopCardLabel.text = string.Empty;
        _skillCardLabel.text = string.Empty;
        _burstCardLabel.text = string.Empty;
    }

    private void Update()
    {
        // Queued tasks run before scrolling, and each strip scrolls by its button-driven speed
        // every frame while a button is held.
        _taskQ.execute();

        _packages[deckSet].scroll(_setScrollMove);
        _packages[posession].scroll(_posScrollMove);
    }

    /// <summary>
    /// カードのタイプを選択
    /// </summary>
    private bool selectCardType(CARD_TYPE type)
    {
        // Re-selecting the shown type, or selecting while any task is still queued, is refused and
        // returns false.
        if(_curType == type || _taskQ.isEmpty == false)
        {
            return false;
        }

        setCards(type);
        return true;
    }

    /// <summary>
    /// 表示するカードのカテゴリの変更
    /// </summary>
    private void setCards(CARD_TYPE type)
    {
        // Queues two tasks. The first resets both strips and waits for a probe card's animation to
        // end. The second switches the type, re-sorts if needed, redraws and waits again, then
        // marks both panels dirty.
        Sys.assert(Enum.IsDefined(typeof(CARD_TYPE), type), "Invalidate card type");

        //位置とデータの初期化
        DeckEditUICard beforeSelected = null;
        // beforeSelected is captured by both tasks. It holds the probe object whose animation each
        // task's update waits on.
        _taskQ.add(new Task(
            init: () =>
            {
                _packages[deckSet].resetPosition();
                _packages[posession].resetPosition();

                _categoryButtons[(int)_curType].selected = false;

                // The probe is slot 0 of whichever strip has cards, checking the deck set first.
                // With both strips empty there is nothing to wait on.
                if (_packages[deckSet].curCardUids.Count > 0)
                {
                    beforeSelected = _packages[deckSet].cardObjs[0];
                }
                else if (_packages[posession].curCardUids.Count > 0)
                {
                    beforeSelected = _packages[posession].cardObjs[0];
                }
                else
                {
                    beforeSelected = null;
                }
            },
            update: () =>
            {
                // The task ends once there is no probe, the probe is hidden, or its playback has
                // ended. Until then it stays DOING.
                if (beforeSelected == null)
                {
                    return TaskSystem.RESULT.END;
                }
                if (beforeSelected.gameObject.activeSelf == false)
                {
                    return TaskSystem.RESULT.END;
                }
                if (beforeSelected.isEndPlay() == false)
                {
                    return TaskSystem.RESULT.DOING;
                }
                return TaskSystem.RESULT.END;
            }
        ));

        _taskQ.add(new Task(
            init: () =>
            {
                // The type only changes here, after the first task has finished, so earlier code
                // still sees the old _curType.
                _curType = type;

                var index = (int)_curType;
                Sys.assert(index >= 0 && index < _categoryButtons.Length, "Array index error");
                _categoryButtons[index].selected = true;

                //前回カードオブジェクトを非選択
                //前回選択データを削除
                _packages[deckSet].unSelectObj();
                // unSelectObj drops the object references, and resetSelect below also clears the
                // selected card data and index in both strips.
                _packages[posession].unSelectObj();
                _packages[deckSet].resetSelect();
                _packages[posession].resetSelect();

                //非選択焦げ付き予防
                if (_packages[deckSet].curCardUids.isSorted == false || _packages[posession].curCardUids.isSorted == false)
                {
                    // Re-sorts when either shown list is marked unsorted. sortFunc returns
                    // immediately while _sortCategory or _sortOrder is still null.
                    sortList(_sortCategory, _sortOrder);
                }

                //カードの種類変更を通知
                _packages[deckSet].setCurType(_curType);
                // After this call curCardUids points at the new type's list and both strips are
                // resized and redrawn.
                _packages[posession].setCurType(_curType);
                // Refreshes both strips' slot contents from their new lists.
                setCardInfo(type);

                // 画面領域内のカードを拾ってベースポジションにする
                _packages[deckSet].resetPosition();
                // Sends both strips back to the start, then lines up every slot at its home x for
                // the new lists.
                _packages[posession].resetPosition();
                _packages[deckSet].reposition();
                _packages[posession].reposition();
                // The new probe is the first active object, checking the deck set first and then
                // possession.
                if (_packages[deckSet].curCardUids.Count > 0)
                {
                    foreach (var c in _packages[deckSet].cardObjs)
                    {
                        if (!c.gameObject.activeSelf) continue;
                        beforeSelected = c;
                        break;
                    }
                }
                else if (_packages[posession].curCardUids.Count > 0)
                {
                    foreach (var c in _packages[posession].cardObjs)
                    {
                        if (!c.gameObject.activeSelf) continue;
                        beforeSelected = c;
                        break;
                    }
                }
                else
                {
                    beforeSelected = null;
                }
            },
            update: () =>
            {
                // Same wait as the first task, now on the probe chosen after the switch.
                if (beforeSelected == null)
                {
                    return TaskSystem.RESULT.END;
                }
                if (beforeSelected.gameObject.activeSelf == false)
                {
                    return TaskSystem.RESULT.END;
                }
                if (beforeSelected.isEndPlay() == false)
                {
                    return TaskSystem.RESULT.DOING;
                }
                return TaskSystem.RESULT.END;
            },
            end: () =>
            {
                // Both NGUI panels are marked dirty once the animations have settled, so they are
                // rebuilt with the final layout.
                foreach (var package in _packages){
                    package.scrollView.panel.SetDirty();
                }
            }
        ));
    }

    /// <summary>
    /// カード情報の更新
    /// </summary>
    private void setCardInfo(CARD_TYPE type)
    {
        // Both strips redraw their current slots. The type argument is not read.
        _packages[deckSet].setCardInfo();
        _packages[posession].setCardInfo();
    }

    /// <summary>
    /// CardObjectのタッチ応答(Set)
    /// </summary>
    private void onTriggerSet(DeckEditUICard cardObj)
    {
        // Touch start on a deck-set card.
        onTrigger(cardObj, _packages[deckSet]);
    }

    /// <summary>
    /// CardObjectのタッチ応答(Pos)
    /// </summary>
    private void onTriggerPos(DeckEditUICard cardObj)
    {
        // Touch start on a possession card.
        onTrigger(cardObj, _packages[posession]);
    }

    /// <summary>
    /// CardObjectのタッチ応答
    /// </summary>
    private void onTrigger(DeckEditUICard cardObj, Package package)
    {
        // A new touch is accepted only while the floating dummy is not already following a card.
        UIInteractionUtils.clickIconButtonProc(
            () =>
            {
                return _curSelectCardDummyTracking.isTracking == false;
            },
            () =>
            {
                // A new press clears the long-press block that viewCardInfo sets, and marks this
                // strip as pressed so the task below can detect the release.
                _isLongPressed = false;
                package.isPressed = true;
                
                var cards = package.cardObjs; //add予定の図像 or product予定の図像
                var cardDatas = package.curCardUids; //選択したパッケージの、カード用idコンテナ
                var beforeSelectIdx = package.selectedCardIdx; //操作する前回のカードidx
                int selectIdx = cardDatas.IndexOf(cardObj.cardData.uid);//今回操作したカードidx
                var scrollStart = package.scrollStartIdx; //cards中の1番左のカードidx

                //焦げ付き予防
                if (selectIdx == INVALID_CARD_DATA_INDEX)
                {
                    // Falls back to the slot position when the uid is not in the current list, for
                    // example an empty slot holding uid 0.
                    selectIdx = package.findCardDataIndex(cardObj);
                }

                // The previous selection is cleared only if it is still in one of the six visible
                // slots (scrollStart to scrollStart + 5) and is not the card just touched.
                if (beforeSelectIdx != INVALID_CARD_DATA_INDEX)
                {
                    //前回の操作対象が、今回の操作対象である、またはscroll外なら、
                    //前回の操作対象の選択解除処理を割愛
                    if (beforeSelectIdx >= scrollStart && beforeSelectIdx < scrollStart + VIEW_CARD_COUNT + 1 && beforeSelectIdx != selectIdx)
                    {
                        package.unSelect(cards[beforeSelectIdx - scrollStart]);
                    }
                }

                //選択中カードの位置に異常がある場合があるので要検証
                package.selectObj(cardObj);

                //選択作業中の基礎位置取得
                _curSelectBasePos = cardObj.transform.position;

                //カードを浮いて見えるように配置換え
                _curSelectCardDummy.updateCardInfo(cardObj.cardData);
                // The floating dummy, showing the touched card's data, follows this card object
                // until the target is set back to null.
                _curSelectCardDummyTracking.target = cardObj.gameObject;

                // A per-frame task runs while the card is held. It ends when the dummy is hidden
                // or when a release is detected, and otherwise previews the drop in the opposite
                // strip. Its end step always settles that strip.
                _taskQ.add(new Task(null, () =>
                {
                    // A hidden dummy means nothing is being dragged any more.
                    if (!_curSelectCardDummy.gameObject.activeSelf)
                    {
                        return TaskSystem.RESULT.END;
                    }

                    //ドラッグ操作終了を、クリック操作に変換して代替
                    if (SingletonBaseWithGameObject<InputAdapter>.getInstance().touchCount == 0 && package.isPressed)
                    {
                        // No touches while the strip is still marked pressed means the finger
                        // lifted without a click arriving. The release is then treated as a click
                        // on the selected object. The click handlers clear isPressed, so this
                        // happens once.
                        switch (package.belong)
                        {
                            case BELONG.DECK_SET:
                                onClickSetCard(package.selectedCardObj);
                                break;
                            case BELONG.POSESSION:
                                onClickPosCard(package.selectedCardObj);
                                break;
                        }
                        return TaskSystem.RESULT.END;
                    }

                    //以降糊代残し
                    var targetPackage = package.target;
                    // Movement toward the other strip is positive: downward for the deck set,
                    // upward for possession. For example, a deck-set card that starts at y = 0.2
                    // and sits at y = -0.3 gives 0.5, which passes the 0.4 threshold.
                    float calcYDiff = (int)package.belong == (int)BELONG.DECK_SET ? _curSelectBasePos.y - cardObj.transform.position.y : cardObj.transform.position.y - _curSelectBasePos.y;
                    if (calcYDiff > GESTURE_OPERATION_THRESHOLD)
                    {
                        // The dummy is briefly parented to the target scroll view so its local x
                        // can be read in that strip's coordinates. It is put back under its old
                        // parent at the end of this branch.
                        Transform toggledRoot = _curSelectCardDummy.transform.parent;
                        _curSelectCardDummy.transform.parent = targetPackage.scrollView.transform;

                        // Drop index from the dummy's x: (int)((x - 91) / 182) + 1, floored at 0.
                        // x = 400 gives (int)1.70 + 1 = 2, and x = 50 gives (int)(-0.23) + 1 = 1.
                        var inserIdx = System.Math.Max((int)((_curSelectCardDummy.transform.localPosition.x - CARD_ALIGNMENT_WIDTH / 2) / CARD_ALIGNMENT_WIDTH) + 1, 0);
                        // The preview runs only when the drop point falls inside the existing list
                        // and on one of the target's pool slots.
                        if (inserIdx < targetPackage.curCardUids.Count)
                        {
                            var cardIdx = inserIdx - targetPackage.scrollStartIdx;
                            if (cardIdx > INVALID_CARD_DATA_INDEX && cardIdx < targetPackage.cardObjs.Length)
                            {
                                //削除カード以外の選択解除
                                var basePos = new Vector3(targetPackage.scrollStartIdx * CARD_ALIGNMENT_WIDTH, 0, 0);
                                // One card width. It is also the limit between snapping back with
                                // forceMove and animating back with moveInsert.
                                var morph = new Vector3(CARD_ALIGNMENT_WIDTH, 0, 0);
                                //移動距離
                                var modDistance = morph.magnitude;
                                // Slots before the drop point belong at their home x. Any that has
                                // drifted more than 0.4 and is not already animating goes back:
                                // instantly if more than a card width away, otherwise with an
                                // insert animation.
                                var idx = 0;
                                var targetCardObj = targetPackage.cardObjs;
                                for (; idx < cardIdx; ++idx)
                                {
                                    var obj = targetCardObj[idx];
                                    var diff = (obj.transform.localPosition - basePos).magnitude;
                                    if (obj.isMoveInserted == false && diff > GESTURE_OPERATION_THRESHOLD)
                                    {
                                        //誤差判定を超えたら、前座標の置換を隠して配置
                                        if (diff > modDistance)
                                        {
                                            obj.forceMove(basePos);
                                        }
                                        else
                                        {
                                            obj.moveInsert(obj.transform.localPosition, basePos);
                                        }
                                    }

                                    basePos = basePos + morph;
                                }

                                //デッキから溢れた時
                                basePos = new Vector3(inserIdx * CARD_ALIGNMENT_WIDTH, 0, 0);
                                // From the drop slot onward, home x starts at the drop index.
                                // Slots past the end of the list are pushed six widths to the
                                // left. Slots still at home slide one width right, opening a gap
                                // for the dragged card.
                                var maxIdx = targetPackage.curCardUids.Count;
                                for (; idx < targetCardObj.Length; ++idx)
                                {
                                    var obj = targetCardObj[idx];
                                    if (idx + targetPackage.scrollStartIdx >= maxIdx)
                                    {
                                        obj.forceMove(basePos - (morph * targetPackage.cardObjs.Length));
                                    }
                                    else if (obj.isMoveInserted == false)
                                    {
                                        if ((obj.transform.localPosition - basePos).magnitude < GESTURE_OPERATION_THRESHOLD)
                                        {
                                            obj.moveInsert(basePos, basePos + morph);
                                        }
                                    }

                                    basePos = basePos + morph;
                                }
                            }
                        }

                        _curSelectCardDummy.transform.parent = toggledRoot;
                    }
                    else
                    {
                        // Below the threshold, any target slot that is displaced and not already
                        // animating slides back home, closing a gap opened earlier.
                        var basePos = new Vector3(targetPackage.scrollStartIdx * CARD_ALIGNMENT_WIDTH, 0, 0);
                        var morph = new Vector3(CARD_ALIGNMENT_WIDTH, 0, 0);
                        foreach (var obj in targetPackage.cardObjs)
                        {
                            if (obj.isMoveInserted == false)
                            {
                                if ((obj.transform.localPosition - basePos).magnitude > GESTURE_OPERATION_THRESHOLD)
                                {
                                    obj.moveInsert(obj.transform.localPosition, basePos);
                                }
                            }

                            basePos = basePos + morph;
                        }
                    }

                    // The task keeps running until a release or a hidden dummy ends it.
                    return TaskSystem.RESULT.DOING;
                }, () =>
                {
                    // Clean-up always stops the dummy following the card and animates every target
                    // slot to (scrollStartIdx + slot) × 182.
                    _curSelectCardDummyTracking.target = null;

                    //後片付け
                    var targetPackage = package.target;
                    foreach (var obj in targetPackage.cardObjs)
                    {
                        obj.moveInsert(obj.transform.localPosition, new Vector3((targetPackage.scrollStartIdx + Array.IndexOf(targetPackage.cardObjs, obj)) * CARD_ALIGNMENT_WIDTH, 0, 0));
                    }
                }));
            }
        );
    }
    /// <summary>
    /// CardObjectの操作シーケンス
    /// </summary>
    private void gestureOperation(
        DeckEditUICard cardObj,
        Package srcPack, Package dstPack,
        SoundDef.SE_COMMON se, bool insertEnabled,
        Func<bool> checkCB=null
    )
    {
        //デッキのカードたち
        var cards = srcPack.cardObjs;
        // Values are read before any list changes, because removing the card from srcPack later
        // shifts its indices.
        var cardData = cardObj.cardData;
        var scrollStart = srcPack.scrollStartIdx;
        // The moved card's data index, taken from its slot. The slide-back loop below starts from
        // here.
        var scrollIndex = srcPack.findCardDataIndex(cardObj);

        //所持パッケージのカードたち
        var dstCards = dstPack.cardObjs;
        // This is the same list object as dstPack's current list, so its Count already includes
        // the card once addData has run.
        var dstCardUids = dstPack.curCardUids;

        //強い条件で制限
        if (checkCB != null && !checkCB())
        {
            // When the check callback refuses, for example because the deck is full, an invalid
            // sound plays, the card animates back to its own slot and nothing changes.
            SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.INVALID);
            cardObj.moveInsert(cardObj.transform.localPosition, new Vector3(srcPack.findCardDataIndex(cardObj) * CARD_ALIGNMENT_WIDTH, 0, 0));
            return;
        }

        SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(se);

        var modPosition = new Vector3(CARD_ALIGNMENT_WIDTH, 0, 0);

        //差し込みに失敗した場合の後続先判定
        bool hasInsertFromPack = false;

        Vector3 morph = Vector3.zero;
        if (insertEnabled)
        {
            // The dummy is parented to the destination scroll view so its local x gives the drop
            // index, using the same formula as the preview in onTrigger.
            _curSelectCardDummy.transform.parent = dstPack.scrollView.transform;
            var inserIdx = System.Math.Max((int)((_curSelectCardDummy.transform.localPosition.x - CARD_ALIGNMENT_WIDTH / 2) / CARD_ALIGNMENT_WIDTH) + 1, 0);
            // A drop inside the list inserts at that index. Any other drop, or a call with
            // insertEnabled false, appends instead.
            if (inserIdx < dstPack.curCardUids.Count)
            {
                // insertData forces a redraw, so the object at the drop slot already shows the
                // moved card before it animates from the dummy's position to its home.
                dstPack.insertData(inserIdx, cardData);

                var cardidx = inserIdx - dstPack.scrollStartIdx;
                if (cardidx > INVALID_CARD_DATA_INDEX && cardidx < dstPack.cardObjs.Length)
                {
                    morph = new Vector3(inserIdx * CARD_ALIGNMENT_WIDTH, 0, 0);
                    dstPack.cardObjs[cardidx].moveInsert(_curSelectCardDummy.transform.localPosition, morph);

                    // Every slot after the inserted card jumps instantly one width further right,
                    // matching the shifted data.
                    for (int i = cardidx + 1; i < dstCards.Length; ++i)
                    {
                        //後続カードの強制移動
                        var toObj = dstCards[i];
                        toObj.forceMove(morph + modPosition);
                        morph = morph + modPosition;
                    }
                }

                hasInsertFromPack = true;
            }
        }

        if (!hasInsertFromPack)
        {
            dstPack.addData(cardData);
            if (insertEnabled && dstCardUids.Count < VIEW_CARD_COUNT)
            {
                dstCards[dstCardUids.Count].moveInsert(_curSelectCardDummy.transform.localPosition, new Vector3(CARD_ALIGNMENT_WIDTH * dstCardUids.Count, 0, 0));
            }
        }
        // The card is removed from the source without resizing it. onClickProcess resizes both
        // strips after the animations end.
        srcPack.removeData(cardData, false);

        //追跡先をなくす
        srcPack.unSelectObj(cardObj, true);
        // Clears the object selection in both strips so neither keeps following a card.
        dstPack.unSelectObj(dstPack.selectedCardObj, true);

        //選択していたオブジェクトを、データ除外により現在配置到着点へ補間移動
        morph = new Vector3(scrollIndex * CARD_ALIGNMENT_WIDTH, 0, 0);
        // Cards after the removed one slide left by one width. For example, with scrollStart 2 and
        // scrollIndex 4, slot 2 animates from x = 910 to 728, slot 3 from 1092 to 910, and so on
        // until the end of the list.
        for (int i = scrollIndex - scrollStart; i < cards.Length; ++i)
        {
            if (i + scrollStart >= srcPack.curCardUids.Count)
            {
                break;
            }
            cards[i].moveInsert(morph + modPosition, morph);
            morph = morph + modPosition;
        }


        //下部情報を変更
        setCardInfo(_curType);

        // Marks the deck as changed, which triggers the save prompt on deck select or on leaving
        // for the union base.
        _ui.isEdited = true;
    }

    /// <summary>
    /// Moves no data: a cancel sound plays and the card animates back to its own slot.
    /// </summary>
    private void nonGestureOperation(DeckEditUICard cardObj, Package pack)
    {
        //差し込みが行われなかった場合,枚数変化が起きないのでスクロールはしなくてよい
        SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.CANCEL);
        // Home x comes from the card's slot, (scrollStartIdx + slot) × 182.
        cardObj.moveInsert(cardObj.transform.localPosition, new Vector3(pack.findCardDataIndex(cardObj) * CARD_ALIGNMENT_WIDTH, 0));
    }

    /// <summary>
    /// セットクリック カード操作コールバック
    /// </summary>
    private void onClickSetCard(DeckEditUICard cardObj)
    {
        // Clicks are ignored after a long press has opened the card info dialog.
        if (_isLongPressed)
        {
            return;
        }

        var srcPackage = _packages[deckSet];
        var dstPackage = _packages[posession];
        // Clearing the pressed flag stops the drag task in onTrigger from turning the release into
        // a second click.
        srcPackage.isPressed = false;
        // Dragging up moves the card from the deck to possession and appends it. Dragging down
        // moves it to possession and inserts it at the dummy's position. Any smaller movement
        // snaps it back.
        this.onClickProcess(cardObj,
            () => gestureOperation(
                    cardObj,
                    srcPackage, dstPackage,
                    SoundDef.SE_COMMON.DECK_EDIT_INCLUDE, false
                ),
            () => gestureOperation(
                    cardObj,
                    srcPackage, dstPackage,
                    SoundDef.SE_COMMON.DECK_EDIT_INCLUDE, true
                ),
            () => nonGestureOperation(cardObj, srcPackage)
        );
    }

    /// <summary>
    /// 所持クリック カード操作コールバック
    /// </summary>
    private void onClickPosCard(DeckEditUICard cardObj)
    {
        if (_isLongPressed)
        {
            return;
        }

        var srcPackage = _packages[posession];
        var dstPackage = _packages[deckSet];
        srcPackage.isPressed = false;
        // For possession cards, dragging up inserts the card into the deck if the deck has room.
        // Dragging down only plays a cancel sound, and a small movement snaps the card back.
        this.onClickProcess(cardObj,
            () =>
            {

                // Counts cards across every type in the deck, not just the shown type. With
                // deckCardMax 30 and 30 cards already in the deck, the check below refuses the
                // move.
                int curDeckCount = 0;
                var uids = dstPackage.cardUids;
                foreach (var uid in uids)
                {
                    curDeckCount += uid.Count;
                }
                var deckCountMax = (_player.getCurrentPlayerCharacter().deckCardMax);

                gestureOperation(
                    cardObj,
                    srcPackage, dstPackage,
                    SoundDef.SE_COMMON.INVENTORY_INCLUDE, true,
                    () =>
                    {
                        return curDeckCount < deckCountMax;
                    }
                );
            },
            () => SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.CANCEL),
            () => nonGestureOperation(cardObj, srcPackage)
        );
    }

    /// <summary>
    /// Chooses one of three actions from the world-space rise since the touch began. Above 0.4 is
    /// up, below -0.4 is down, and anything else is mid. A null action for the chosen case is
    /// skipped.
    /// </summary>
    private void onClickProcess(DeckEditUICard cardObj, Action upGesture, Action lowGesture, Action midGesture)
    {
        //操作後の高さを、操作前の高さを基準に、判定
        float calcYDiff = cardObj.transform.position.y - _curSelectBasePos.y;
        if (calcYDiff > GESTURE_OPERATION_THRESHOLD)
        {
            if (upGesture != null)
            {
                upGesture();
            }
        }
        else if (calcYDiff < -GESTURE_OPERATION_THRESHOLD)
        {
            if (lowGesture != null)
            {
                lowGesture();
            }
        }
        else
        {
            if (midGesture != null)
            {
                midGesture();
            }
        }

        // Force-ends everything queued, including the per-frame drag task from onTrigger, before
        // queuing the settle task below.
        _taskQ.forceEnd();

        //配置カード解除。この前にintoされる場合があるので、念入りにtrackingを解除
        _curSelectCardDummyTracking.target = null;
        // Tracking is released both on the dummy and on the card itself, so neither keeps
        // following the other.
        cardObj.forceEndTracking();
        
        //演出終了を見極めて、スクロールビュー補正
        _taskQ.add(new Task(null, () =>
        {
            // Waits until every active object in both strips has finished playing.
            if(_packages[deckSet].isAnimEnded() && _packages[posession].isAnimEnded())
            {
                return TaskSystem.RESULT.END;
            }

            return TaskSystem.RESULT.DOING;
        }, () => {
            // After the animations, each strip is resized to its new count, its NGUI scroll bars
            // and bounds are corrected, and all slots are redrawn with force.
            Action<Package> adaptAction = (pack) =>
            {
                var view = pack.scrollView;
                pack.resize();
                view.UpdateScrollbars(true);
                view.RestrictWithinBounds(false, true, false);
                pack.dispRangeChange(true);
            };
            adaptAction(_packages[deckSet]);
            adaptAction(_packages[posession]);
        })
        );

        //終了確定時
        setCardCountLabel();
    }

    /// <summary>
    /// デッキを選択
    /// </summary>
    private void selectDeck(uint characterId, int deckId)
    {
        // Loading a deck discards the edited flag. Changes not yet saved are only kept in the
        // strips' lists, which are rebuilt below.
        _ui.isEdited = false;

        // Makes the chosen character and deck current. This change stays in effect until end()
        // puts back the starting character.
        _player.setCurrentCharacterId(characterId);
        var player = _player.getCurrentPlayerCharacter();
        player.setCurDeck(deckId);
        var deck = player.curDeck;

        _curCharaName.text = player.name;
        _curDeckName.text = deck.name;

        // Both strips are emptied before refilling, so addData's duplicate assert only fires on
        // real duplicates within the source data.
        _packages[deckSet].clearDatas();
        _packages[posession].clearDatas();

        // Every card in the deck, of every master type, goes into the deck-set strip.
        foreach (var type in EnumExtension.Values<MasterCard.TYPE>())
        {
            foreach (var possessionCard in deck.getCards(type))
            {
                _packages[deckSet].addData(possessionCard.data);
            }
        }

        // Every owned card not already in the deck goes into possession, except those whose master
        // card id is listed in DEFAULT_CARD_LIST.
        foreach (var card in _player.cards)
        {
            if (DEFAULT_CARD_LIST.Contains(card.m.cardId) == true)
            {
                continue;
            }
            if (!_packages[deckSet].contains(card))
            {
                _packages[posession].addData(card);
            }
        }

        //setCardsで、ソート：カード適用：情報ラベル適用を一括で行います
        setCards(_curType);
        //デッキ枚数を反映
        setCardCountLabel();
    }

    /*
     * 編集開始タスク追加
     */
    private bool addStartEditTasks(ITaskHolder tasks, uint charaId, int deckId)
    {
        // Nothing is queued and false is returned when the network task cannot be built. Otherwise
        // the deck is loaded only after the update task has run.
        if (addDeckUpdateNetworkTasks(tasks, charaId, deckId))
        {
            tasks.add(new Task(() =>
            {
                selectDeck(charaId, deckId);
            }));
            return true;
        }
        return false;
    }

    /*
     * デッキコピータスク追加
     */
    private bool addCopyDeckTasks(TaskSystem.Tasks tasks, uint srcCharaId, int srcDeckId, uint dstCharaId, int dstDeckId)
    {
        //ローカルのデッキ内容を、コピー先のデッキにコピー
        tasks.Add(new Task(() => {
            // Copies the source deck's cards into the destination deck locally, inside a task, so
            // it runs in queue order ahead of the network update.
            var srcDeck = _player.getPlayerCharacter(srcCharaId).getDeck(srcDeckId);
            var dstDeck = _player.getPlayerCharacter(dstCharaId).getDeck(dstDeckId);

            dstDeck.clearCards();    //クリアが無ければ、デッキの空きより多いカードは振り落とし補正されるので問題なし
            foreach (var type in EnumExtension.Values<MasterCard.TYPE>())
            {
                foreach (var card in srcDeck.getCards(type))
                {
                    dstDeck.addCard(card);
                }
            }

            //現在編集中のデッキを上書きした際は、編集中で保存状態。
            //選択画面を非通過だと、ローカルのみアップデートになり、ネットワークを通過しないので、
            //画面の更新を明示する必要が、現状起こり得る。
            var curChara = _player.getCurrentPlayerCharacter();
            // The strips are reloaded only when the overwritten deck is the one being edited.
            if(dstCharaId == curChara.characterId && dstDeckId == curChara.curDeckId)
            {
                selectDeck(dstCharaId, dstDeckId);
            }
        }));

        //コピー先のデッキが更新されるネットワーク操作生成
        if (!addDeckUpdateNetworkTasks(tasks, dstCharaId, dstDeckId))
        {
            // addDeckUpdateNetworkTasks switches the current character straight away but queues
            // the task that switches it back.
            return false;
        }

        return true;
    }

    /*
     * デッキ初期化タスク追加
     */
     private bool addInitDeckTasks(TaskSystem.Tasks tasks, uint charaId, int deckId)
    {
        // Clears the deck locally, then sends the empty deck, then reloads the strips if that deck
        // is the one being edited.
        tasks.Add(new Task(() => {
            var charDeck = _player.getPlayerCharacter(charaId).getDeck(deckId);
            charDeck.clearCards();
        }));
        if(!addDeckUpdateNetworkTasks(tasks, charaId, deckId))
        {
            return false;
        }

        tasks.Add(new Task(() =>
        {
            // Reads the current character when the task runs, after the restore task queued by
            // addDeckUpdateNetworkTasks.
            var curChara = _player.getCurrentPlayerCharacter();
            if(curChara.characterId == charaId && curChara.curDeckId == deckId)
            {
                selectDeck(charaId, deckId);
            }
        }));
        return true;
    }

    /// <summary>
    /// カードオブジェクト生成
    /// </summary>
    private void instantiateCardObject()
    {
        // Builds the floating dummy that follows a pressed card: a CardObject under this view,
        // given its own panel at depth 30, a 150 × 200 collider and a GOTracker that starts with
        // no target.
        var obj = GameObject.Instantiate(_cardObjectPrefab.gameObject) as GameObject;
        _curSelectCardDummy = obj.GetComponent<CardObject>();
        Sys.assert(_curSelectCardDummy != null, "curSelectedCardDummy is null.");
        _curSelectCardDummy.gameObject.AddComponent<UIPanel>().depth = FLOAT_CARD_DEPTH_BASE;
        _curSelectCardDummy.gameObject.AddComponent<BoxCollider>().size = new Vector3(150, 200);
        _curSelectCardDummy.transform.parent = this.transform;
        _curSelectCardDummy.transform.localScale = Vector3.one;
        _curSelectCardDummyTracking = _curSelectCardDummy.gameObject.AddComponent<GOTracker>();
        _curSelectCardDummyTracking.target = null;
    }

    /// <summary>
    /// 現在のデッキの枚数を取得
    /// </summary>
    private int getCurDeckNum()
    {
        // Total of all type lists in the deck-set strip, not just the shown one.
        int num = 0;
        foreach (var uids in _packages[deckSet].cardUids)
        {
            num += uids.Count;
        }
        return num;
    }

    /// <summary>
    /// カードの枚数を更新
    /// </summary>
    private void setCardCountLabel()
    {
        //移動, 単独, 協力, サブ, 特殊
        _moveCardLabel.text = string.Format("{0, 3}",_packages[deckSet].cardUids[(int)CARD_TYPE.MOVE].Count);
        // Each label shows one type's deck-set count, right-aligned in three characters.
        _soloCardLabel.text = string.Format("{0, 3}",_packages[deckSet].cardUids[(int)CARD_TYPE.SOLO].Count);
        _coopCardLabel.text = string.Format("{0, 3}",_packages[deckSet].cardUids[(int)CARD_TYPE.COOP].Count);
        _skillCardLabel.text = string.Format("{0, 3}",_packages[deckSet].cardUids[(int)CARD_TYPE.SKILL].Count);
        _burstCardLabel.text = string.Format("{0, 3}",_packages[deckSet].cardUids[(int)CARD_TYPE.BURST].Count);

        //現在のデッキの枚数と所持枚数をヘッダに割り当て
        var player = SingletonBase<DataManager>.getInstance().player.getMine();

        // The header receives the deck total against deckCardMax and the possession total against
        // the player's possession limit.
        var curDeckNum = getCurDeckNum();

        var numSum = curDeckNum;
        // numSum starts at the deck total and adds every possession list, so numSum - curDeckNum
        // below is the possession total.
        foreach (CARD_TYPE type in EnumExtension.Values<CARD_TYPE>())
        {
            numSum += _packages[posession].cardUids[(int)type].Count;
        }

        this._ui.setCardCountLabel(
            curDeckNum, _player.getCurrentPlayerCharacter().deckCardMax,
            (numSum - curDeckNum), (int)player.cardPossessionCountMax
        );
    }

    /// <summary>
    /// ソート
    /// </summary>
    private void sortCard(CardSortOrder.SORT_CATEGORY? category, CardSortOrder.SORT_ORDER? order)
    {
        // Nothing happens unless both a category and an order are given.
        if (category == null || order == null)
        {
            return;
        }

        //ソート対象に変更があるかを調査
        if (_sortCategory == category && _sortOrder == order
            && _packages[0].curCardUids.isSorted && _packages[1].curCardUids.isSorted
            ){
            // Skips the work when the criteria are the same and both strips' shown lists are still
            // sorted.
            return;
        }
        // The criteria are stored before redrawing, because sortFunc reads them inside the
        // setCards task.
        _sortCategory = category;
        _sortOrder = order;
        
        //テキスト表示
        var c = (CardSortOrder.SORT_CATEGORY)category;
        // Builds the label from the localized category name, followed by the order symbol when
        // there is one.
        var o = (CardSortOrder.SORT_ORDER)order;
        var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
        var textField = string.Empty;
        if(CardSortOrder.SORT_CATEGPRY_NAME.ContainsKey(c))
        {
            textField = masterLocale.get((LocaleDef.COMMON)CardSortOrder.SORT_CATEGPRY_NAME[c]).msg;
        }
        if(CardSortOrder.SORT_ORDER_SYMBOL.ContainsKey(o))
        {
            textField += masterLocale.get((LocaleDef.COMMON)CardSortOrder.SORT_ORDER_SYMBOL[o]).msg;
        }
        _sortOption.text = textField;

        foreach (CARD_TYPE type in EnumExtension.Values<CARD_TYPE>())
        {
            var index = (int)type;
            // Every list is marked unsorted, so each type is re-sorted with the new criteria when
            // it is next shown.
            _packages[deckSet].cardUids[index].setDirty();
            _packages[posession].cardUids[index].setDirty();
        }

        // Enqueues the type refresh, which re-sorts because the shown lists were just marked
        // unsorted.
        setCards(_curType);
    }
    /// <summary>
    /// カードリストの各コンテナをカテゴリに応じてソート
    /// </summary>
    private void sortList(CardSortOrder.SORT_CATEGORY? category, CardSortOrder.SORT_ORDER? order)
    {
        // Sorts the current type's list in both strips with the stored criteria.
        sortFunc(category, order, deckSet);
        sortFunc(category, order, posession);
    }

    /// <summary>
    /// sort関数
    /// </summary>
    private void sortFunc(CardSortOrder.SORT_CATEGORY? category, CardSortOrder.SORT_ORDER? order, int belong)
    {
        // Does nothing until a sort has been chosen.
        if (category == null || order == null)
        {
            return;
        }

        //対象カード
        var c = (CardSortOrder.SORT_CATEGORY)category;
        var o = (CardSortOrder.SORT_ORDER)order;
        // A category not enabled for the shown type falls back to the GET comparison table.
        var sortEnb = (EnumBit32<CardSortOrder.SORT_CATEGORY>)SORT_ENABLES[_curType];
        var sortdefines = (Hashtable)CardSortOrder.SORT_FUNCS[sortEnb.isUp(c) ? c : CardSortOrder.SORT_CATEGORY.GET];

        // The comparison table for the category is indexed by order.
        var comp = (Comparison<Card>)sortdefines[o];

        _packages[belong].sort(_curType, comp);
    }

    /// <summary>
    /// Rebuilds the current deck from the deck-set lists in CARD_TYPE order, then queues the
    /// network update, a completion dialog and, last, the reset of the edited flag.
    /// </summary>
    private void addSaveTasks(ITaskHolder tasks)
    {
        var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

        var player = _player.getCurrentPlayerCharacter();
        var deck = player.curDeck;
        // Clearing before adding means the saved deck holds exactly the deck-set strip's cards.
        deck.clearCards();
        
        foreach (CARD_TYPE type in EnumExtension.Values<CARD_TYPE>())
        {
            var index = (int)type;
            Sys.assert(index > INVALID_CARD_DATA_INDEX && index < _packages[deckSet].cardUids.Length, "card type error");

            foreach (uint uid in _packages[deckSet].cardUids[index])
            {
                var card = getCard(uid);
                deck.addCard(new PossessionCard(card, PossessionCard.TYPE.DECK));
            }
        }

        // With no network task queued, neither the dialog nor the reset of the edited flag is
        // queued.
        if (!addDeckUpdateNetworkTasks(_taskQ, player.characterId, player.curDeckId))
        {
            return;
        }

        //終了時ダイアログ
        var param = new CommonDialogSingleButtonParam();
        param.titleLabel = masterLocale.get(LocaleDef.DECK_EDIT.SAVE_TITLE).msg;
        param.contentLabel = string.Format(masterLocale.get(LocaleDef.DECK_EDIT.SAVE_COMPLETE).msg, deck.name);
        param.button.label = masterLocale.get(LocaleDef.COMMON.OK).msg;

        _taskQ.add(new GameMainWaitDialogTask(param));
        // The edited flag drops only after the dialog task has finished.
        _taskQ.add(new Task(() => { _ui.isEdited = false; }));
    }

    /// <summary>
    /// カード情報表示コールバック
    /// </summary>
    private void viewCardInfo(DeckEditUICard cardObj)
    {
        // Opens only for a press that stayed within 0.05 of where it started, so a drag never
        // opens the info dialog.
        if (((cardObj.transform.position - _curSelectBasePos).magnitude > CARD_INFO_DIALOG_GESTURE_THRESHOLD))
        {
            return;
        }

        // Empty slots hold no card and are ignored.
        if (cardObj.cardData == null)
        {
            return;
        }

        cardObj.forceEndTracking();

        //スクロールビュー停止
        _packages[deckSet].scrollView.enabled = false;
        // Both strips stop scrolling and snap their slots home while the dialog is up. onEnd turns
        // scrolling back on.
        _packages[deckSet].reposition();
        _packages[posession].scrollView.enabled = false;
        _packages[posession].reposition();

        // Drops any pending drag task before the dialog is queued.
        _taskQ.forceEnd();

        //カード情報を表示するのでカードの選択を無効に
        if (_packages[deckSet].curCardUids.Exists((card) => card == cardObj.cardData.uid))
        {
            // The card is unselected in whichever strip currently shows it, checking the deck set
            // first.
            _packages[deckSet].unSelect(cardObj);
        }
        else if (_packages[posession].curCardUids.Exists((card) => card == cardObj.cardData.uid))
        {
            _packages[posession].unSelect(cardObj);
        }

        var param = new CardInfoDialogParam(cardObj.cardData);
        param.onEnd = () =>
        {
            //スクロールを有効化
            _packages[deckSet].scrollView.enabled = true;
            _packages[posession].scrollView.enabled = true;
        };

        _taskQ.add(new GameMainWaitDialogTask(param));
        // Blocks the click that would otherwise follow this press. The next onTrigger clears the
        // flag.
        _isLongPressed = true;
    }

    /// <summary>
    /// ソートダイアログの追加
    /// </summary>
    private bool addSortDialogTasks(TaskSystem.Tasks tasks)
    {
        // The dialog is not queued while other tasks are pending, and false is returned.
        if (_taskQ.isEmpty == false)
        {
            return false;
        }

        var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
        // The controller starts from the current criteria and calls sortCard when a choice is
        // made.
        var choicesController = new SortChoicesController<CardSortOrder.SORT_CATEGORY, CardSortOrder.SORT_ORDER>(sortCard, _sortCategory, _sortOrder);
        var param1 = new CommonDialogOrderSelectParam(choicesController);
        param1.title = masterLocale.get(LocaleDef.COMMON.SORT_WINDOW).msg;
        // Offers every category paired with every order.
        foreach(var category in EnumExtension.Values<CardSortOrder.SORT_CATEGORY>())
        {
            foreach(var order in EnumExtension.Values<CardSortOrder.SORT_ORDER>())
            {
                param1.addOrder(createSortOption(category, order));
            }
        }
        var param = new CommonDialogSingleOrderSelectParam(param1);
        tasks.Add(new GameMainWaitDialogTask(param));

        return true;
    }

    /// <summary>
    /// おすすめデッキダイアログの追加
    /// </summary>
    private bool addRecommendDialogTasks(TaskSystem.Tasks tasks)
    {
        // Refused while other tasks are pending.
        if (_taskQ.isEmpty == false)
        {
            return false;
        }

        var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
        var character = _player.getCurrentPlayerCharacter();
        var param = new CommonDialogRecommendParam(masterLocale.get(LocaleDef.COMMON.SCD003).msg);
        // Each recommendation gets a copy of all owned cards and the character's deck limit to
        // build from.
        var cards = new List<Card>(_player.cards);
        var deckMax = character.deckCardMax;
        // Applying a recommendation marks the deck edited, fills the deck set with the chosen
        // cards and puts every other owned card into possession.
        Action<List<Card>> add = (deckCards) =>
        {
            //編集済み状態へ
            _ui.isEdited = true;

            //セットと所持の差別化
            var unSelectedCards = new List<Card>(_player.cards);

            //セット/所持の入れ替え
            _packages[deckSet].clearDatas();
            _packages[posession].clearDatas();
            foreach (var card in deckCards)
            {
                _packages[deckSet].addData(card);
                // Removes each chosen card from the leftover copy, so only cards outside the
                // recommendation reach possession.
                unSelectedCards.Remove(card);
            }
            foreach (var card in unSelectedCards)
            {
                _packages[posession].addData(card);
            }

            // Refreshes the shown type and then the counts, as selectDeck does.
            setCards(_curType);

            //デッキ枚数を反映
            setCardCountLabel();
        };

        // Adds one option per recommendation entry in the master data.
        foreach (var recommend in SingletonBase<DataManager>.getInstance().masterDeckRecommend.getAll().Values)
        {
            param.addOrder(new DeckRecommendOrder(new DeckRecommend(recommend), cards, deckMax, add));
        }
        tasks.Add(new GameMainWaitDialogTask(param));

        return true;
    }

    /// <summary>
    /// Asserts that the category has a name and order strings and that the order has a string, then
    /// builds the option with localized texts.
    /// </summary>
    private CardSortOrder createSortOption(CardSortOrder.SORT_CATEGORY category, CardSortOrder.SORT_ORDER order)
    {
        //カテゴリチェック
        Sys.assert(CardSortOrder.SORT_CATEGPRY_NAME.ContainsKey(category), "Not defined category name : " + category);

        //ソート順チェック
        Sys.assert(CardSortOrder.SORT_ORDER_STRING.ContainsKey(category), "Not defined category order name : " + category);
        var orders = (Hashtable)CardSortOrder.SORT_ORDER_STRING[category];
        Sys.assert(orders.ContainsKey(order), "Not defined order name : " + order);

        var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
        return new CardSortOrder(
            category,
            order,
            masterLocale.get((LocaleDef.COMMON)CardSortOrder.SORT_CATEGPRY_NAME[category]).msg,
            masterLocale.get((LocaleDef.COMMON)orders[order]).msg
        );
    }

    /*
     * デッキ名変更タスク追加
     */
    private bool addSetDeckNameTasks(TaskSystem.Tasks tasks, uint characterId, int deckId, string deckName)
    {
        //ローカルのデッキ名を変更
        tasks.Add(new Task(() => {
            // Renames the deck locally in a task, then queues the network update.
            var charDeck = _player.getPlayerCharacter(characterId).getDeck(deckId);
            charDeck.name = deckName;
        }));

        //デッキ名を変更したのでネットワークを更新
        if (!addDeckUpdateNetworkTasks(tasks, characterId, deckId))
        {
            return false;
        }

        //編集中のデッキ名であれば、デッキ名は反映しているが、ラベルに未反映なので、ここで明示
        tasks.Add(new Task(() =>
        {
            // The deck name label changes only if the renamed deck is the one being edited.
            var charDeck = _player.getCurrentPlayerCharacter();
            if(charDeck.characterId != characterId || charDeck.curDeckId != deckId)
            {
                return;
            }
            _curDeckName.text = deckName;
        }));
        return true;
    }

    /// <summary>
    /// デッキ選択ダイアログ生成
    /// </summary>
    private void createDeckSelectDialog()
    {
        // The dialog opens on the current character and deck and receives the task builders for
        // editing, copying, clearing and renaming decks.
        var character = _player.getCurrentPlayerCharacter();
        var param = new DeckSelectDialogParam(_player, character.characterId, character.curDeckId,
            addStartEditTasks,
            addCopyDeckTasks,
            addInitDeckTasks,
            addSetDeckNameTasks
        );
        _taskQ.add(new GameMainWaitDialogTask(param));
    }

    /// <summary>
    /// デッキ保存確認のダイアログを作成して、処理を差し込む
    /// </summary>
    public bool createSaveConfirmDialog(Action onClickNo, Action onClickYes = null)
    {
        //ダイアログを開けない状況
        if (_taskQ.isEmpty == false)
        {
            // A busy queue means the prompt cannot open. False is returned and neither callback
            // runs.
            return false;
        }
        
        var deck = _player.getCurrentPlayerCharacter().curDeck;

        var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
        var param = new CommonDialogDoubleButtonParam();
        param.titleLabel = masterLocale.get(LocaleDef.DECK_EDIT.SAVE_TITLE).msg;
        param.contentLabel = string.Format(masterLocale.get(LocaleDef.DECK_EDIT.SAVE_CONFIRM).msg, deck.name);
        param.rightButton.label = masterLocale.get(LocaleDef.COMMON.YES).msg;
        // Yes queues the save first and then a task that runs onClickYes, so the follow-up waits
        // for the save tasks.
        param.rightButton.callback = () =>
        {
            addSaveTasks(_taskQ);
            _taskQ.add(new Task(() =>
            {
                if (onClickYes != null)
                {
                    onClickYes();
                }
            }));
        };
        param.leftButton.label = masterLocale.get(LocaleDef.COMMON.NO).msg;
        // No runs onClickNo directly, without saving.
        param.leftButton.callback = onClickNo;
        _taskQ.add(new GameMainWaitDialogTask(param));

        return true;
    }

    /// <summary>
    /// uid 0 marks an empty slot and maps to null without a lookup.
    /// </summary>
    private Card getCard(uint uid)
    {
        if(uid == 0)
        {
            return null;
        }
        return _player.getCard(uid);
    }

    /*
     * 更新ネットワークタスク追加
     */
    private bool addDeckUpdateNetworkTasks(ITaskHolder tasks, uint updateCharacterId, int updateDeckId)
    {
        // uint.MaxValue as a character id yields nothing queued and false.
        if (updateCharacterId == uint.MaxValue)
        {
            return false;
        }

        //編集を戻す為にIDを保存
        var curCharaId = _player.currentCharacterId;
        // The current character and deck are recorded so they can be restored once the update task
        // has run.
        var curDeckId = _player.getCurrentPlayerCharacter().curDeckId;

        //保存先キャラ、デッキを編集デッキに指定
        _player.setCurrentCharacterId(updateCharacterId);
        // The switch takes effect immediately, not inside a task, so until the restore task runs,
        // the current character is the one being updated.
        var player = _player.getCurrentPlayerCharacter();
        player.setCurDeck(updateDeckId);
        var deck = player.curDeck;

        // The API holds the deck object itself, so it sends the deck as it stands when the task
        // executes.
        var api = new NetworkApiDeckUpdate();
        api.deckId = updateDeckId;
        api.deck = deck;
        tasks.add(new NetworkApiTask(api));   //デッキ更新

        //編集情報を、編集起動時に戻す
        tasks.add(new Task(() =>
        {
            // Runs after the network task and puts back the character and deck recorded earlier.
            _player.setCurrentCharacterId(curCharaId);
            _player.getCurrentPlayerCharacter().setCurDeck(curDeckId);
        }));

        return true;
    }

    private void onEndCardSell()
    {
        // Collects the uids of every card the player still owns after the sale.
        var allCardUids = new List<uint>();
        _player.cards.ForEach((card) =>
        {
            allCardUids.Add(card.uid);
        });

        // Removes from a list every uid the player no longer owns. The uids are collected first
        // and removed afterwards, so the list is not changed while ForEach walks it.
        Action<CardUidList, List<uint>> deleteCard = (uids, includeUids) =>
        {
            var removeUids = new List<uint>();
            uids.ForEach((uid) =>
            {
                if (includeUids.Contains(uid))
                {
                    return;
                }
                removeUids.Add(uid);
            });
            removeUids.ForEach((uid) =>
            {
                uids.remove(uid);
            });
        };
        // Only the shown type's lists are cleaned here.
        deleteCard.Invoke(_packages[deckSet].curCardUids, allCardUids);
        deleteCard.Invoke(_packages[posession].curCardUids, allCardUids);

        // Redraws the shown type and updates the counts for the smaller lists.
        setCards(_curType);
        setCardCountLabel();
    }
}
