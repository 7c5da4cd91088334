/*
 * Animates a label that reveals a target string one character at a time while the remaining
 * positions show random digits, driven by a three-state machine. START shows random numbers until
 * the start delay passes, DISP grows the revealed prefix once per interval, and END shows the full
 * value and sets isEnd. dispValue must be set before Start, because Start sizes the random range
 * from it. forceEnd jumps straight to the final text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RandomLabel : MonoBehaviour {
	//=========================================================================
	// 定数
	//=========================================================================
	private const char QUESTION_STRRING = '?';
	/// <summary>
	/// Default digit count, also used whenever no value is given.
	/// </summary>
	private const int MAX_LENGTH = 7;

	//=========================================================================
	// 変数
	//=========================================================================
	[SerializeField] private float _startDelay;
	[SerializeField] private float _interval;
	[SerializeField] private UILabel _label;
	[SerializeField] private int _maxLength = MAX_LENGTH;
	private string _dispValue = string.Empty;
	private FSMSystem _state = new FSMSystem();
	private float _animCnt;
	private float _intervalCnt;
	private int _maxValue;
	private int _minValue;

	private int _curLength = 1;
	private bool _isEnd;

	///表示させたい値
	public string dispValue {
		set { _dispValue = value; }
	}

	/// FSMが終了判定か
	public bool isEnd{
		get{ return _isEnd; }
	}

	/** 強制的にランダム表示を終了させる */
	public void forceEnd(){
		// 終了済み
		if (_isEnd) {
			// After the end state has been reached, a second forced end does nothing.
			return;
		}

		_state.setState<STATE>(STATE.END);
	}
	
	//=========================================================================
	// 生成時
	//=========================================================================
	/** 開始 */
	void Start() {
		Sys.assert(_label != null, "label is null.");
		Sys.assert(_maxLength > 0, "maxLength under zero.");

		_isEnd = false;
		
		// dispValueとmaxLengthの検査を行います
		// _dispValueのほうがmaxLengthよりも長いのであれば、
		// _dispValueの長さとmaxLengthの長さを等しくします
		if (_maxLength < _dispValue.Length && _dispValue != string.Empty) {
			// A value longer than the configured length widens the random range to match its
			// length.
			_maxLength = _dispValue.Length;
		}
		
		// dispValueに何も渡されていないのであれば、
		// maxLengthで指定されている個数だけ？を_dispValueに入れる
		if (_dispValue.Equals(string.Empty)) {
			// With no value, seven '?' characters become the final text, and the length is reset
			// to 7.
			_maxLength = MAX_LENGTH;
			_dispValue = string.Empty;
			_dispValue = _dispValue.PadLeft(_maxLength, QUESTION_STRRING);
		}

		// 乱数の最小値
		string minNum = "1";
		// For a length of 5, the minimum is "10000" and the maximum "99999", so every random
		// number has exactly five digits and can be cut at any position.
		minNum = minNum.PadRight(_maxLength, '0');
		_minValue = Int32.Parse(minNum);

		// 乱数の最大値
		string maxNum = string.Empty;
		maxNum = maxNum.PadLeft(_maxLength, '9');
		_maxValue = Int32.Parse(maxNum);

		// 各状態の定義
		_state.init(new Dictionary<STATE, FSMState>() {
			{ STATE.START, new FSMState(null, executeStart, null) },
			{ STATE.DISP, new FSMState(null, executeDisp, null) },
			{ STATE.END, new FSMState(entryEnd, null, null) }
		});

		// 初期化
		_state.setState(STATE.START);
	}

	//=========================================================================
	// 毎フレーム処理
	//=========================================================================
	/** 毎フレーム処理 */
	void Update() {
		_state.execute();
	}

	/** 開始演出時間 */
	private FSMSystem.ACTION executeStart(FSMSystem fsm) {
		_animCnt += Time.deltaTime;

		// Leaving START requires both the elapsed delay and a non-empty value; until then, random
		// numbers are shown each frame.
		if (_animCnt > _startDelay && !_dispValue.Equals(string.Empty)) {
			fsm.next();
			return FSMSystem.ACTION.NEXT;
		}

		maxDisp();
		return FSMSystem.ACTION.END;
	}

	/** 文字表示 */
	private FSMSystem.ACTION executeDisp(FSMSystem fsm) {
		// Reaching the full value length ends the animation; END's entry action then shows the
		// complete value.
		if (_curLength == _dispValue.Length) {
			fsm.next();
			return FSMSystem.ACTION.NEXT;
		}

		string num = UnityEngine.Random.Range(_minValue, _maxValue).ToString();
		// Example: with value "12345" and _curLength 2, the label shows "12" followed by the first
		// three digits of a fresh random number.
		string labelValue = _dispValue.Substring(0, _curLength) + num.Substring(0, _maxLength - _curLength);
		_label.text = labelValue;

		// The prefix grows by one character only after the accumulated time exceeds the interval,
		// and the counter then restarts from zero.
		_intervalCnt += Time.deltaTime;
		if (_intervalCnt > _interval) {
			_curLength++;
			_intervalCnt = 0;
		}
		return FSMSystem.ACTION.END;
	}

	/** 終了 */
	private void entryEnd(FSMSystem fsm) {
		_label.text = _dispValue;
		_isEnd = true;
	}
	/** ランダムな文字を出力します */
	private void maxDisp() {
		// These numbers range from 0 up to the maximum, so they can be shorter than the final
		// text.
		_label.text = UnityEngine.Random.Range(0, _maxValue).ToString();
	}

	//=========================================================================
	// 内部列挙定義
	//=========================================================================
	private enum STATE {
		START,
		DISP,
		END
	}
}
