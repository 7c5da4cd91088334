/*
 * Shows the player's stone and money counts and, each frame, moves each label toward the live
 * value at _changingSpeed units per second instead of jumping. Start reads the initial counts and
 * plays the opening tweeners, while disp and undisp replay the start or end tweeners.
 */
using UnityEngine;

/// <summary>
/// 通貨表示ダイアログ.
/// </summary>
public class CurrencyDialog : MonoBehaviour {
	#region INSPECTOR
	[SerializeField] private TweenersPlayer _player;		// プレイヤ.
	[SerializeField] private UILabel _stone;				// 石.
	[SerializeField] private UILabel _money;				// お金.
	[SerializeField] private TreasureImage _moneyImage;		// お金.
	[SerializeField] private TreasureImage _stoneImage;		// 石.
	#endregion//INSPECTOR

	#region FIELD
	// 自身情報.
	protected Player _mine;

	// 元.
	private uint _stoneCount;
	private uint _moneyCount;

	#endregion//FIELD
	/// <summary>
	/// Units per second for the counter animation; the per-frame step is truncated to an integer.
	/// </summary>
	[SerializeField] private int _changingSpeed = 1000;

	#region PUBLIC
	/// <summary>
	/// 表示する.
	/// </summary>
	public void disp() {
		_player.playStartTweenerList();
	}

	/// <summary>
	/// 非表示にする.
	/// </summary>
	public void undisp() {
		_player.playEndTweenerList();
	}

	#endregion//PUBLIC

	#region PROTECTED
	/// <summary>
	/// 初期化.
	/// </summary>
	protected virtual void Start() {
		Sys.assert(_player != null, "player is null.");
		Sys.assert(_stone != null, "stone is null.");
		Sys.assert(_money != null, "money is null.");
		Sys.assert(_moneyImage != null, "moneyImage is null.");
		Sys.assert(_stoneImage != null, "stoneImage is null.");

		_mine = SingletonBase<DataManager>.getInstance().player.getMine();
		_stoneCount = _mine.getStone();
		_stone.text = _stoneCount.ToString();
		_moneyCount = _mine.getMoney();
		_money.text = _moneyCount.ToString();
		_moneyImage.set(new Money(0), AbstractTreasureImage.IMAGE_SIZE.MIDDLE);
		_stoneImage.set(new Stone(0), AbstractTreasureImage.IMAGE_SIZE.MIDDLE);
		_player.playStartTweenerList();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	protected virtual void Update() {
		updateLabels();
	}

	/// <summary>
	/// ラベルを更新する.
	/// </summary>
	protected virtual void updateLabels() {
		_stoneCount = updateLabel(_stone, _stoneCount, _mine.getStone());
		_moneyCount = updateLabel(_money, _moneyCount, _mine.getMoney());
	}

	/// <summary>
	/// 通貨ラベルを更新する.
	/// </summary>
	/// <param name="label">ラベル.</param>
	/// <param name="curCount">現在カウント.</param>
	/// <param name="dstCount">目標カウント.</param>
	protected uint updateLabel(UILabel label, uint curCount, uint dstCount) {
		if(curCount != dstCount) {
			// Signed step: with 1000 per second and a 0.016 second frame, change is ±16.
			float change = (dstCount < curCount) ? -_changingSpeed : _changingSpeed;
			change *= Time.deltaTime;
			float movable = Mathf.Abs(change);

			// Compared in float, so curCount - movable cannot wrap. For example, 60 moving toward
			// 50 with step 16 gives 44 <= 50, so it snaps to 50.
			if(curCount + movable >= dstCount && curCount - movable <= dstCount) {
				curCount = dstCount;
			} else {
				// A negative step cast to uint wraps, so the addition subtracts: 100 with step -16
				// becomes 84.
				curCount += (uint)(int)change;
			}

			label.text = curCount.ToString();
		}

		return curCount;
	}

	/// <summary>
	/// お金の表示.
	/// </summary>
	/// <param name="active">表示をするかどうか.</param>
	protected void setActiveMoney(bool active) {
		_money.enabled = active;
		if(!active) {
			// Hiding also clears the money image; showing again does not set it back.
			_moneyImage.set(null, AbstractTreasureImage.IMAGE_SIZE.SMALL);
		}
	}

	#endregion//PROTECTED
}
