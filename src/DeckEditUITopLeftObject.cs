/*
 * Top-left panel of the deck edit screen. init stores the DeckEditUI and hands it this panel's
 * target point transforms. setParam moves the panel when it is given a
 * DeckEditUITopLeftObjectParam. setCardCountLabel fills the deck and owned card count labels,
 * tinting the deck numbers when the deck is full. Start asserts that all eight labels were
 * assigned in the inspector.
 */
using UnityEngine;


/**
 * @brief デッキ編集のトップ左オブジェクトクラス.
 */
public class DeckEditUITopLeftObject : AbstractDeckEditUIObject
{
	//=========================================================================
	// define
	//=========================================================================

	//=========================================================================
	// var
	//=========================================================================
	/// UI
	private DeckEditUI _ui;
	//=========================================================================
	// inspector
	//=========================================================================
	/// 編成カード数 現在
	[SerializeField]
	private UILabel _setCurVal = null;
	/// 編成カード数 上限
	[SerializeField]
	private UILabel _setMaxVal = null;
	
	/// 所持カード数 現在
	[SerializeField]
	private UILabel _posCurVal = null;
	/// 所持カード数 上限
	[SerializeField]
	private UILabel _posMaxVal = null;

	/// 編成カード数 目盛り文字
	[SerializeField]
	private UILabel _setPerVal = null;
	/// 編成カード数 ラベル
	[SerializeField]
	private UILabel _setLblVal = null;
	
	/// 所持カード数 目盛り文字
	[SerializeField]
	private UILabel _posPerVal = null;
	/// 所持カード数 ラベル
	[SerializeField]
	private UILabel _posLblVal = null;

	/// ターゲットポイント
	[SerializeField]
	private Transform[] _targetPoints = null;

	/// 通常ラベルカラー (デフォルト:白)
	[SerializeField]
	private Color _normalLabelColor = Color.white;
	/// 上限到達時ラベルカラー (デフォルト:赤)
	[SerializeField]
	private Color _maxLabelColor = Color.red;
	//=========================================================================
	// property
	//=========================================================================
	//=========================================================================
	// function
	//=========================================================================
	/**
	 * @briefUI表示の初期化処理.
	 * 主タスク.
	 */
	public void init(DeckEditUI ui)
	{
		// init has to run before the DeckEditUI uses its target points, because they are pushed to
		// it only here.
		_ui = ui;
		_ui.setTargetPoints(_targetPoints);
	}

	/**
	 * パラメータ設定.
	 */
	public override void setParam(AbstractPrefabParam prefabParam)
	{
		// Any other param type, or null, is ignored and the panel keeps its current position.
		DeckEditUITopLeftObjectParam param = prefabParam as DeckEditUITopLeftObjectParam;
		if(param == null) {
			return;
		}
		this.transform.localPosition = param.localPosition;
	}

	/**
	 * カード数ラベルのセット.
	 */
	public void setCardCountLabel(int deckCardCount, int deckCardMax, int posCount, int allCardCount)
	{
		// One colour is chosen for both deck numbers, and only exact equality counts: 40 of 40
		// shows both in the max colour, while 39 of 40 shows both in the normal colour. Owned card
		// counts are never tinted.
		string format = UIFormat.replaceColorChart(deckCardCount == deckCardMax ? _maxLabelColor : _normalLabelColor, "{0}");
		_setCurVal.text = string.Format(format, deckCardCount);
		_setMaxVal.text = string.Format(format, deckCardMax);
		_posCurVal.text = string.Format("{0}", posCount);
		_posMaxVal.text = string.Format("{0}", allCardCount);

		// The separators and captions are rewritten on every call, with the captions taken from
		// the master locale data.
		MasterLocaleDriver locale = SingletonBase<DataManager>.getInstance().masterLocale;
		_setPerVal.text = "/";
		_setLblVal.text	= locale.get(LocaleDef.COMMON.decksetcard).msg;
		_posPerVal.text	= "/";
		_posLblVal.text = locale.get(LocaleDef.COMMON.possessioncardnumber).msg;
	}
	
	/**
	 * 初期化.
	 */
	protected override void Start()
	{
		base.Start();
		Sys.assert(_setCurVal != null, "setCurVal is null.");
		Sys.assert(_setMaxVal != null, "setMaxVal is null.");
		Sys.assert(_posCurVal != null, "posCurVal is null.");
		Sys.assert(_posMaxVal != null, "posMaxVal is null.");
		Sys.assert(_setPerVal != null, "setPerVal is null.");
		Sys.assert(_setLblVal != null, "setLblVal is null.");
		Sys.assert(_posPerVal != null, "posPerVal is null.");
		Sys.assert(_posLblVal != null, "posLblVal is null.");
	}
}
