/*
 * Shows one series of the lost archive as a row of LostArchiveNoiseCell objects and forwards icon,
 * noise, cursor and tween calls to them. setIcon reads the series from master data and the
 * player's owned lost entries, gives each cell an icon and sets each cell's noise alpha. Most
 * other methods loop over every cell or address one cell by index.
 */
using System.Collections.Generic;
using UnityEngine;

/// Lost図鑑の表示をかぶせるプレハブのクラス.
public class LostArchivePanel : MonoBehaviour {
	// ----------------------------------------------
	// serialize variables.
	[SerializeField]
	UIWidget							_lineBoxParent		= null;

	[SerializeField]
	private LostArchiveNoiseCell[]		_noiceCellList		= null;

	[SerializeField]
	UISprite							_spriteCursor		= null;

	[SerializeField]
	private TweenersPlayer				_cursorAllAnim		= null;

	const float							NOISE_ALPHA_FIRST	= 0.2f;

	[SerializeField]
	private float						_noiseAlphaFirst	= NOISE_ALPHA_FIRST;


	// ===============================================
	// public methods.

	/// アイコンの選択.
	public void	setIcon(uint seriesId, bool setNoiseALone = false, List<Lost> newlostList = null) {
		MasterLostDriver masterLost				= SingletonBase<DataManager>.getInstance().masterLost;
		Player player							= SingletonBase<DataManager>.getInstance().player.getMine();

		var lostList							= masterLost.getLostWithSeries(seriesId);
		// lostIdで並び変える
		lostList.Sort(delegate(MasterSeriesLost a, MasterSeriesLost b) { return (int)(a.lostId - b.lostId);});

		int index								= 0;
		foreach(var lost in lostList) {
			string name							= null;
			if(player.getLost(lost.lostId) != null) {
				name							= lost.imageName;
			}
			// The series may not have more entries than there are cells in _noiceCellList.
			Sys.assert(_noiceCellList.Length > index,  "out of index noise cell list.");
			_noiceCellList[index].setIcon(name);

			// ノイズ
			float value							= 1.0f;
			// Worked values: an entry the player does not own gets alpha 1.0, an entry listed in
			// newlostList also gets 1.0, and an owned entry not in newlostList gets
			// _noiseAlphaFirst, which is 0.2 by default.
			bool isFoundNow						= (name == null);
			if(newlostList != null) {
				foreach(var lostNew in newlostList) {
					if(lostNew.m.lostId == lost.lostId) {
						isFoundNow				= true;
					}
				}
			}
			value								= isFoundNow ? value : _noiseAlphaFirst;
			_noiceCellList[index].setNoiseAlpha(value);

			index++;
		}

		// With setNoiseALone the per-cell alphas stand; otherwise a completed series overrides
		// them all with 0.
		if(setNoiseALone) {
			return;
		}

		// 図鑑が全部そろったら、ノイズを消すだけ
		var lostSeries				= player.getLostSeries(seriesId);
		if(lostSeries.isCompleted) {
			setNoiseAlpha(0);
		}
	}

	/// アイコンの非選択.
	public void	resetIcon() {
		foreach(var noiceCell in _noiceCellList) {
			noiceCell.resetIcon();
		}
	}

	/// 個別パーツの値設定.
	public void	setNoiseForce() {
		foreach(var noiceCell in _noiceCellList) {
			noiceCell.setNoiseAlpha(1);
			// Full noise with the icon hidden on every cell, whatever the player owns.
			noiceCell.setIcon(null);
		}
	}

	/// 個別パーツの値設定.
	public void	setNoiseAlpha(float value) {
		foreach(var noiceCell in _noiceCellList) {
			noiceCell.setNoiseAlpha(value);
		}
	}

	/// 解放演出の最初.
	public void	rereaseNoiseFirst(uint index) {
		// index must be below the cell count; a larger value throws IndexOutOfRangeException.
		_noiceCellList[index].releaseNoiseFirst();
	}
	/// 解放演出の最後.
	public void	releaseNoiseSecond(uint index) {
		_noiceCellList[index].releaseNoiseSecond();
	}

	/// 解放演出の最後.
	public void	releaseNoiseSecondAll() {
		foreach(var noiceCell in _noiceCellList) {
			noiceCell.releaseNoiseSecond();
		}
	}

	/// ノイズ演出の再生.
	public void	playNoise() {
		foreach(var noiceCell in _noiceCellList) {
			noiceCell.playNoise();
		}
	}

	/// １個分のノイズの表示設定.
	public void	setNoiseActive(bool active) {
		foreach(var noiceCell in _noiceCellList) {
			noiceCell.setNoiseActive(active);
		}
	}

	/// ラインボックスの表示切り.
	public void	setLineBoxActive(bool active) {
		_lineBoxParent.gameObject.SetActive(active);
	}

	/// カーソルの表示切り.
	public void	setCursolActive(bool active) {
		_spriteCursor.gameObject.SetActive(active);
		// The start tween plays only when the cursor is switched on; hiding the cursor just
		// deactivates the sprite.
		if(active) {
			_cursorAllAnim.playStartTweenerList();
		}
	}

	/// 各カーソルの表示切り.
	public void	setCursolActiveAlone(uint index, bool active) {
		_noiceCellList[index].setCursorActive(active);
	}

	/// 各カーソルの表示切り.
	public void	setCursolActiveAloneAll(bool active) {
		foreach(var noiceCell in _noiceCellList) {
			noiceCell.setCursorActive(active);
		}
	}

	/// 全部読み込まれているか.
	public bool isEndLoading() {
		// Returns true only when every cell reports done; it also returns true for an empty cell
		// list.
		foreach(var noiceCell in _noiceCellList) {
			if(!noiceCell.isEndLoading()) {
				return false;
			}
		}

		return true;
	}

	#region Monobehavior functions.
	void Start() {
		Sys.assert(_lineBoxParent != null, "lineBox Parent is null.");
		Sys.assert(_noiceCellList != null, "noice Cell List is null.");
		Sys.assert(_spriteCursor != null, "sprite Cursol is null.");
		Sys.assert(_cursorAllAnim != null, "cursor All Anim is null.");
	}
	#endregion
}
