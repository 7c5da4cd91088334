/*
 * Shows the ranking-result cut-in, with a localized title and the season number drawn as digit
 * sprites. init(season) puts the lowest digit into the existing sprites, clones them leftward for
 * each higher digit, and then recentres the row. emit plays the tweeners and a sound effect. The
 * first click starts cutOut and registers a callback for the end of the cut-out animation that
 * sets _isEnd, which update reports. The parameterless init and end do nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static TaskSystem;

/// <summary>
/// ランキング集計終了カットイン.
/// </summary>
public class RankingResultCutIn : AbstractCutInEffect, ITask
{
	/// <summary>
	/// A sprite name is this prefix plus one decimal digit, 0 through 9.
	/// </summary>
	private const string TEXT_SPRITE_NAME_PREFIX = "omega_text_publish_02_";
	private const string TEXT_WHITE_SPRITE_NAME_PREFIX = "omega_text_publish_white_02_";

	/// <summary>
	/// The divisor that splits the season number into decimal digits.
	/// </summary>
	private const int DEV_DIGIT = 10;

	[SerializeField]
	private Transform _numberParent;

	[SerializeField]
	private UISprite _numberWhite;

	[SerializeField]
	private UISprite _numberText;

	/// <summary>
	/// The horizontal spacing between neighbouring digit sprites.
	/// </summary>
	[SerializeField]
	private float _numberOffset;

	[SerializeField]
	private Transform _leftObjs;

	[SerializeField]
	private Transform _rightObjs;

	[SerializeField]
	private UILabel _message;

	/// <summary> 任意で使用するTweenersPlayerSetting </summary>
	[SerializeField]
	private List<TweenersPlayer> _optionalTp = new List<TweenersPlayer>();

	/// <summary> タッチされたか </summary>
	private bool _touched;

	/// <summary> 終了したか </summary>
	private bool _isEnd;

	// ********************************************************************/
	//	public
	// ********************************************************************/
	public override void emit(Action onFinished = null)
	{
		base.emit(onFinished);

		//追加で指定されている演出を実行
		_optionalTp.ForEach(_ => _.playStartTweenerList());

		SoundManager.getInstance().playSE(SoundDef.SE_COMMON.ODOROKI_K);
	}
	// ********************************************************************/
	// EventListener
	// ********************************************************************/
	/// <summary> クリック時の処理 </summary>
	public void onClick()
	{
		// This guard keeps a repeated click from registering more end callbacks or calling cutOut
		// again.
		if(_touched)
		{
			return;
		}

		_touched = true;

		// _isEnd is set only when the end tweener finishes, so update keeps returning RUNNING
		// during the cut-out animation.
		player.onEndTweenerFinished.Add(new EventDelegate(delegate()
		{
			_isEnd = true;
		}));

		cutOut();
	}

	// ********************************************************************/
	// ITask
	// ********************************************************************/
	/// <summary> 初期化 </summary>
	public void init(RankingSeason season)
	{
		int digit = 1;
		int seasonId = (int)season.seasonId;
		// The lowest digit goes into the existing sprites. For 123, num is 3.
		int num = seasonId % DEV_DIGIT;

		_message.text = UIFormat.replaceCount(DataManager.getInstance().masterLocale.get(LocaleDef.RANKING.RESULT_TITLE).msg, (uint)seasonId);
		
		_numberText.spriteName = TEXT_SPRITE_NAME_PREFIX + num;
		_numberWhite.spriteName = TEXT_WHITE_SPRITE_NAME_PREFIX + num;


		// The remaining digits are taken from the right. For 123 the loop sees 12, then 1, and
		// stops at 0, so it makes two clones per sprite.
		for (seasonId = seasonId / DEV_DIGIT; seasonId > 0; seasonId = seasonId / DEV_DIGIT)
		{
			num = seasonId % DEV_DIGIT;

			// Each higher digit sits one more spacing to the left. The digit 2 of 123 lands at
			// -1×offset and the digit 1 at -2×offset.
			Vector3 offset = new Vector3(-_numberOffset * digit, 0, 0);

			instantiateNumberSprite(_numberText, TEXT_SPRITE_NAME_PREFIX, num, offset);
			instantiateNumberSprite(_numberWhite, TEXT_WHITE_SPRITE_NAME_PREFIX, num, offset);

			++digit;
		}

		// digit ends as the digit count, and the row is shifted by half of its added width. For
		// 123 that is offset×2×0.5 = one offset, and a single-digit season gives zero.
		Vector3 worngOffset = new Vector3(_numberOffset * (digit - 1) * 0.5f, 0, 0);
		
		_numberParent.localPosition += worngOffset;
		_leftObjs.localPosition -= worngOffset;
		_rightObjs.localPosition += worngOffset;
	}

	/// <summary> 初期化 </summary>
	public void init()
	{}

	/// <summary> 更新 </summary>
	public TaskSystem.RESULT update()
	{
		return _isEnd ? TaskSystem.RESULT.SUCCEED : TaskSystem.RESULT.RUNNING;
	}

	/// <summary> 終了 </summary>
	public void end()
	{}

	/// <summary> 数値のスプライト生成 </summary>
	private void instantiateNumberSprite(UISprite prefab, string prefix, int num, Vector3 offset)
	{
		// Each clone copies the prefab sprite with all of its current settings, and only the
		// sprite name changes afterwards.
		GameObject duplicatedObj = Instantiate(prefab.gameObject) as GameObject;

		// Passing false keeps the local transform, and the next line then places the clone
		// relative to the prefab's parent.
		duplicatedObj.transform.SetParent(prefab.transform.parent, false);
		duplicatedObj.transform.localPosition = offset;

		UISprite duplicatedSprite = duplicatedObj.GetComponent<UISprite>();

		duplicatedSprite.spriteName = prefix + num;
	}
}
