/*
 * Immutable bundle of the values an input dialog shows and the two callbacks it reports through.
 * The only constructor sets every field once, so the field initialisers below never reach a
 * caller, and each value is exposed read-only.
 */
using System;

/** 入力ダイアログ用パラメーター */
public class InputDialogParam : AbstractDialogParam {
	/** コンストラクタ */
	public InputDialogParam(string title, string content, string defaultLabel,
	int characterLimit, int maxLineCount,
	Action<string> setText, Action onCancel = null) {
		_title								= title;
		_content							= content;
		_default							= defaultLabel;
		_characterLimit						= characterLimit;
		_maxLineCount						= maxLineCount;
		// setText receives the field's text when the user decides; onCancel is optional and
		// defaults to null for callers that ignore cancelling.
		_setText							= setText;
		_onCancel							= onCancel;
	}

	/** タイトル */
	public string title {
		get {return _title;}
	}

	/** 本文 */
	public string content {
		get {return _content;}
	}

	/** デフォルトテキスト */
	public string defaultLabel {
		get {return _default;}
	}

	/** 文字数制限 */
	public int characterLimit {
		get {return _characterLimit;}
	}

	/** 表示最大行数制限 */
	public int maxLineCount {
		get {return _maxLineCount;}
	}

	/** テキストの更新 */
	public Action<string> setText {
		get {return _setText;}
	}

	/** キャンセル時 */
	public Action onCancel {
		get {return _onCancel;}
	}

	// タイトル
	string							_title				= null;
	// メッセージ
	string							_content			= null;
	// テキスト
	string							_default			= null;
	// 文字数制限
	int								_characterLimit		= 0;
	// 表示行数制限
	int								_maxLineCount		= 1;
	// 設定メソッド
	Action<string>					_setText			= null;
	// キャンセルメソッド
	Action							_onCancel			= null;
}	// InputDialogParam
