/*
 * Drives one row of a treasure box list. Awake creates a TreasureIcon under the icon parent and
 * routes its clicks to onClickIcon. init stores the draw callbacks, the selected type and the
 * dialog-adding function, and setTreasure fills the name, cost, icon and, for cards, a rarity
 * badge that loads asynchronously. updateButton switches between the two draw buttons and tints
 * the listed parts. The rarity resource handle kept in _hdl is released by clearRarity, which runs
 * before each card rarity load and again in OnDestroy.
 */
using System;
using UnityEngine;

/// <summary>
/// お宝の箱のセル
/// </summary>
public class TreasureCell : MonoBehaviour {
	//==============================
	// フィールド
	//==============================
	/// <summary>
	/// アイテムアイコンのレアリティ表示タイプ
	/// </summary>
	[SerializeField]
	private RankingGradeIcon.DISP_TYPE _dispType = RankingGradeIcon.DISP_TYPE.NORMAL;

	/// <summary>
	/// アイコン表示箇所
	/// </summary>
	[SerializeField]
	private Transform _iconParent;

	/// <summary>
	/// アイコンのプレハブ
	/// </summary>
	[SerializeField]
	private TreasureIcon _iconPrefab;

	/// <summary>
	/// アイコン
	/// </summary>
	private TreasureIcon _icon;

	/// <summary>
	/// お宝の名前
	/// </summary>
	[SerializeField]
	private UILabel _name;

	/// <summary>
	/// 必要な運命の数
	/// </summary>
	[SerializeField]
	private UILabel _luck;

	/// <summary>
	/// 引くボタン（運命ポイントを消費して引く）
	/// </summary>
	[SerializeField]
	private UIButtonCustom _button;

	/// <summary>
	/// 引くボタン（アイテムを消費して引く）
	/// </summary>
	[SerializeField]
	private UIButtonCustom _itemButton;

	/// <summary>
	/// ボタン有効時のアイコンや文字の色
	/// </summary>
	[SerializeField]
	private Color _gettableColor = Color.white;

	/// <summary>
	/// ボタン無効時のアイコンや文字の色
	/// </summary>
	[SerializeField]
	private Color _ungettableColor = Color.gray;

	/// <summary>
	/// 運命画像
	/// </summary>
	[SerializeField]
	private TreasureImage _treasureImage;

	/// <summary>
	/// アイテムの所持数
	/// </summary>
	[SerializeField]
	private UILabel _itemCount;

	/// <summary>
	/// レアリティ表示箇所
	/// </summary>
	[SerializeField]
	private GameObject _rarityParent;

	/// <summary>
	/// ボタンタグ
	/// </summary>
	[SerializeField]
	private UIButtonTag _buttonTag;

	/// <summary>
	/// 色を変更するパーツ群
	/// </summary>
	[SerializeField]
	private UIWidget[] _changeColorObjecs;
	
	/// <summary>
	/// 引くお宝
	/// </summary>
	private Treasure _treasure;
	/// <summary>
	/// Callbacks for the luck draw button and the item draw button; each is called with
	/// _selectedType, which only init sets.
	/// </summary>
	private System.Action<TreasureBoxDialog.SELECTED_TYPE> _onClick;
	private System.Action<TreasureBoxDialog.SELECTED_TYPE> _onClickItem;
	private TreasureBoxDialog.SELECTED_TYPE _selectedType;
	
	/// <summary>
	/// ダイアログ表示追加関数
	/// </summary>
	private Func<GameMainWaitDialogTask, bool> _addDialogTask;

	/// <summary>
	/// リソースハンドル（レアリティ画像）
	/// </summary>
	private IHandle _hdl;


	//==============================
	// プロパティ
	//==============================
	/// <summary>
	/// 取得したアイテムのアクセサ
	/// </summary>
	public Treasure treasure {
		get {
			return _treasure;
		}
	}


	//==============================
	// パブリック関数
	//==============================
	/// <summary>
	/// 初期化関数
	/// </summary>
	/// <param name="onClick">クリック時処理</param>
	/// <param name="onClickitem">アイテムを使用した場合のクリック時処理</param>
	/// <param name="selectedType">選択したタイプ</param>
	/// <param name="addDialogTask">ダイアログ表示追加関数</param>
	public void init(
		System.Action<TreasureBoxDialog.SELECTED_TYPE> onClick, System.Action<TreasureBoxDialog.SELECTED_TYPE> onClickitem,
		TreasureBoxDialog.SELECTED_TYPE selectedType, Func<GameMainWaitDialogTask, bool> addDialogTask
	) {
		_onClick = onClick;
		_onClickItem = onClickitem;
		_selectedType = selectedType;
		_addDialogTask = addDialogTask;
	}

	/// <summary>
	/// お宝をセット
	/// </summary>
	/// <param name="treasure">お宝</param>
	public void setTreasure(Treasure treasure)
	{
		_treasure = treasure;

		// タイプを保持
		Treasure.TYPE type = treasure.item.treasureType;

		// カード以外の場合はレアリティを表示しない
		bool isCard = type == Treasure.TYPE.CARD;
		// Non-card treasures such as MONEY or STONE hide the whole rarity area instead of showing
		// an empty badge.
		_rarityParent.gameObject.SetActive( isCard );

		// カードの場合はレアリティ画像を取得する
		if( isCard )
		{
			// Clearing first destroys the previous badge and unloads its handle, so a cell
			// switched from one card to another keeps neither the old badge nor the old handle.
			clearRarity();
			// If the item is not a MasterCard, the cast yields null and initRarity returns without
			// loading anything.
			initRarity( treasure.item as MasterCard );
		}

		// 表示情報をセット
		_icon.set(treasure.item);
		_name.text = treasure.item.name;
		// Money puts the count in front of the name, so a count of 500 and a name "G" give "500G".
		if (_treasure.item.treasureType == Treasure.TYPE.MONEY) {
			//ゼニーを表示する場合は名称の先頭にゼニーの数値を加える
			_name.text = treasure.count.ToString() + _name.text;
		}
		// Stone puts the count after the name, so "Stone" with a count of 3 becomes "Stone ×3".
		if (_treasure.item.treasureType == Treasure.TYPE.STONE)
		{
			//魔石ガチャの場合は名称の末尾に個数を加える
			_name.text = _name.text + " ×" + treasure.count;
		}
		//割引中は表示を変える
		if (treasure.treasureDiscount > 0) {
			// NGUI colour markup tints only the number green and closes the tint with [-]; a
			// discount of zero or less falls through to the plain number.
			_luck.text = "[00FF00]" + treasure.needLuck.ToString() + "[-]";
		} else {
			_luck.text = treasure.needLuck.ToString();
		}

		// レアリティ（ロスト：虹）の場合はノイズを掛ける
		if( type == Treasure.TYPE.LOST_SERIES )
		{
			_icon.setNoiseEnabled( true );
		}
	}

	/// <summary>
	/// ボタンの表示状態を更新する
	/// </summary>
	/// <param name="needLuckItemCount">必要な運命アイテムの個数</param>
	/// <param name="isLuckItemUsable">運命アイテムを使用できるか</param>
	public void updateButton( int needLuckItemCount, bool isLuckItemUsable ) {
		// アイテムを使用可能かチェック
		bool isItemUsable = needLuckItemCount <= 0;

		// ボタンの表示状態を設定する
		var activeButton = new Action<UIButtonCustom, bool>( ( button, enabled ) => {
			// SetActive is called only when the active state would actually change.
			var obj = button.gameObject;
			if( obj.activeSelf == enabled ) {
				return;
			}
			obj.SetActive( enabled );
		} );
		// Exactly one draw button is shown. With needLuckItemCount 0 the luck button shows; with 2
		// the item button shows and the luck button hides.
		activeButton( _button, isItemUsable );
		activeButton( _itemButton, !isItemUsable );

		// アイテムボタンが有効な場合は、押されているかチェックする
		if( _itemButton.enabled ) {
			// This tests the component's enabled flag, not whether its GameObject is active, and
			// mirrors isLuckItemUsable in the selected state.
			_itemButton.selected = isLuckItemUsable;
		}

		// アイテムを使用可能な場合のみ、各パーツの色を設定する
		Color color = isItemUsable ? _gettableColor : _ungettableColor;
		// Every part gets the same colour: _gettableColor when no items are needed, otherwise
		// _ungettableColor.
		foreach( var obj in _changeColorObjecs ) {
			obj.color = color;
		}
		// The label is the localized message with the count appended, e.g. the message followed by
		// "2".
		_itemCount.text = DataManager.getInstance().masterLocale.get( LocaleDef.SYMBOL.USED_NUM_MSG ).msg + needLuckItemCount;
	}

	/// <summary>
	/// boxセルをクリック
	/// </summary>
	public void onClick()
	{
		// 引く処理の必要があるのでNull判定のAssert
		Sys.assert( _onClick != null, "onClick is null." );
		_onClick( _selectedType );
	}

	/// <summary>
	/// boxセルから くじを引く
	/// </summary>
	public void onClickItem()
	{
		// 引く処理の必要があるのでNull判定のAssert
		Sys.assert( _onClickItem != null, "onClickItem is null." );
		_onClickItem( _selectedType );
	}

	/// <summary>
	/// セルのアイコンをクリック
	/// </summary>
	/// <returns>処理が行われたかどうか</returns>
	public bool onClickIcon() {
		// Without a dialog function from init, the click reports false as unhandled; TreasureIcon
		// passes this result to clickIconButtonProc.
		if( _addDialogTask == null ) {
			return false;
		}

		// やたら長いがアイテム情報を表示するだけ
		if( _treasure.item.treasureType == Treasure.TYPE.CARD ) {
			// 対象がカードの場合はカード情報を表示
			return _addDialogTask( new GameMainWaitDialogTask( new MasterCardInfoDialogParam( _treasure.item as MasterCard ) ) );
		} else {
			// Non-card content opens the generic treasure info dialog built from the item itself.
			return _addDialogTask( new GameMainWaitDialogTask(
				new TreasureInfoDialogParam( _treasure.item )
			) );
		}
	}

	/// <summary>
	/// ボタンタグを設定する
	/// </summary>
	/// <param name="extendValue">拡張値</param>
	public void setButtonTag( string extendValue ) {
		_buttonTag.addExtendValue( extendValue );
	}


	//==============================
	// Unity組み込み関数
	//==============================
	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		Sys.assert( _iconParent != null, "iconParent is null." );
		Sys.assert( _iconPrefab != null, "iconPrefab is null." );

		// The icon is created in Awake so that _icon exists before init or setTreasure is called
		// on a fresh cell.
		var iconObj = Instantiate( _iconPrefab.gameObject ) as GameObject;
		// Passing false keeps the prefab's local position, rotation and scale under the new
		// parent.
		iconObj.transform.SetParent( _iconParent, false );

		_icon = iconObj.GetComponent<TreasureIcon>();
		Sys.assert( _icon != null, "icon is null." );

		// アイコンのボタンを有効にする
		_icon.isUsingButton = true;
		// アイコンのボタンを押したときの処理を設定する
		_icon.setCallbackOnClick( onClickIcon );
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		// アサート
		Sys.assert( _name != null, "name is null." );
		Sys.assert( _luck != null, "luck is null." );
		Sys.assert( _button != null, "button is null." );
		Sys.assert( _itemButton != null, "itemButton is null." );
		Sys.assert( _rarityParent != null, "grid is null." );
		Sys.assert( _buttonTag != null, "buttonTag is null." );

		// 運命回復アイテムを取得して画像を設定する
		ITreasureContent content = DataManager.getInstance().masterItem.findFirstEffType( MasterItem.EFFECT_TYPE.HEAL_LUCK_IGNORE_LIMIT );
		// Shows the image of the first master item with the limit-ignoring luck heal effect next
		// to the item count.
		_treasureImage.set( content );
	}

	/// <summary>
	/// 終了時の処理
	/// </summary>
	private void OnDestroy()
	{
		// Destroying the cell releases any rarity resource that is still loaded.
		clearRarity();
	}


	//==============================
	// プライベート関数
	//==============================
	/// <summary>
	/// カードのレアリティ•外枠を準備する
	/// </summary>
	/// <param name="card">カードデータ</param>
	private void initRarity( MasterCard card )
	{
		// nullだったら何もしない
		if( card == null )
		{
			return;
		}


		// レアリティ表示箇所のオブジェクト以下をすべて破棄
		TransformExtension.DestroyChildrenWithDetach( _rarityParent.transform );

		// レアリティ画像を取得
		ResourceManager rm = ResourceManager.getInstance();
		// The handle is stored so clearRarity can unload it; the badge appears only when the
		// callback fires, and the path is "Card/" followed by the card's rarity.
		_hdl = rm.loadAsync<GameObject>( PathDef.PACK_TYPE.COMMON, "Card/" + card.rarity, ( prefab ) => {
			Sys.assert( prefab != null, "Failed to get card rarity resource." );

			// プレハブ化しているのでインスタンス化
			var obj = Instantiate( prefab ) as GameObject;
			Sys.assert( obj != null, "failed to instantiate card rarity resource." );

			// レアリティ表示箇所を親に設定
			obj.transform.SetParent( _rarityParent.transform, false );

			// レアリティの表示形式を調整
			var icon = obj.GetComponent<RankingGradeIcon>();
			// A prefab without RankingGradeIcon stays attached and keeps its default display.
			if( icon == null ) {
				return;
			}
			icon.setType( _dispType );
		} );
	}

	/// <summary>
	/// レアリティを削除
	/// </summary>
	private void clearRarity()
	{
		// レアリティ表示箇所のオブジェクト以下をすべて破棄
		TransformExtension.DestroyChildrenWithDetach( _rarityParent.transform );

		// リソースの解放
		ResourceManager rm = ResourceManager.getInstance();
		// The handle is set to null after unloading, so repeated clearRarity calls unload it only
		// once.
		if( _hdl != null && rm != null )
		{
			rm.unload( _hdl );
			_hdl = null;
		}
	}
}
