/*
 * Fills the lost archive description popup for one series. It shows the series name once the
 * player has completed the series, and otherwise the first lost's name without its last character.
 * The counters show the number of losts in the series over the number the player holds with a
 * count above zero. The icon is built without a new-lost list, and the cursor and line box are
 * hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//------------------------------------------------
//　ロストアーカイブ 説明ダイアログ
//------------------------------------------------
public class LostArchiveDialogPopup : AbstractDialog<LostArchiveDialogPopupParam>
{
	[SerializeField]
	UILabel		_labelLostName		= null;		// ロストシリーズ名
	[SerializeField]
	UILabel		_denominator			= null;		// ロスト総数
	[SerializeField]
	UILabel		_numerator				= null;		// ロスト獲得数
	[SerializeField]
	LostArchivePanel _lostIconMain			= null;		// ロストアイコン


	protected override IEnumerator initDialog()
	{
		Sys.assert(_labelLostName != null,	"label LostName is null.");
		Sys.assert(_denominator != null,	"denominator is null.");
		Sys.assert(_numerator != null,		"numerator is null.");
		Sys.assert(_lostIconMain != null,	"lost Icon Main is null.");

		uint seriesId = param.seriesId;
		MasterLostDriver lostDriver = SingletonBase<DataManager>.getInstance().masterLost;
		MasterSeries series = lostDriver.getSeries(seriesId);
		Player player = SingletonBase<DataManager>.getInstance().player.getMine();
		MasterLostDriver ml = SingletonBase<DataManager>.getInstance().masterLost;

		// ロストシリーズ名
		string lostName = series.name;
		// Until the series is complete the series name stays hidden; the first lost's name, minus
		// its final character, is shown instead.
		if(!player.getLostSeries(seriesId).isCompleted)
		{
			List<MasterSeriesLost> seriesLostList = ml.getLostWithSeries(seriesId);
			lostName = seriesLostList[0].name;
			lostName = lostName.Substring(0, lostName.Length - 1);
		}
		_labelLostName.text = lostName;

		// ロスト総数
		int seriesLosts = ml.getLostWithSeries(seriesId).Count;
		_denominator.text = seriesLosts.ToString();

		// 獲得ロスト数
		Dictionary<uint, Lost> storedLosts = player.getLosts(seriesId);
		int storedLostCount = 0;
		foreach (Lost lost in storedLosts.Values)
		{
			if(0 >= lost.count)
			{
				// ロストが０以下の場合は処理を飛ばす
				continue;
			}

			// 所有しているロストであれば加算
			storedLostCount++;
		}

		_numerator.text = storedLostCount.ToString();

		// ロストアイコン生成
		_lostIconMain.setIcon(seriesId, false, null);
		_lostIconMain.playNoise();
		_lostIconMain.setCursolActive(false);
		_lostIconMain.setLineBoxActive(false);

		yield break;
	}
}
