/*
 * Shows the bottom live-info panel: a status label and an audience count, slid in and out with its
 * tween players. Start fills in the processing text and a count of 1, and setLiveInfoLabel later
 * replaces both from a hero dungeon.
 */
using UnityEngine;

/// <summary>
/// 公開観戦画面下部 オブジェクト・ヒーローダンジョン情報系.
/// </summary>
public class PublicViewingCockpitBottomObject : AbstractPrefab, IPublicViewingCockpitPrefab {

	[SerializeField]
	private TweenersPlayer[] _players = null;

	[SerializeField]
	private UILabel _labelUnderAggreagte = null;

	[SerializeField]
	private UILabel _labelAudienceCount = null;

	public void frameIn() {
		_players.playAllStart();
	}

	public void frameOut() {
		_players.playAllEnd();
	}

	public void setLiveInfoLabel( HeroDungeon heroDungeon ) {
		// A null dungeon leaves both labels unchanged.
		if( heroDungeon == null ) {
			return;
		}

		MasterLocaleDriver locale = DataManager.getInstance().masterLocale;

		// Status text priority: finished event first, then an open question, otherwise the
		// processing message.
		if( heroDungeon.finishFlag ) {
			_labelUnderAggreagte.text = locale.get( LocaleDef.HERO.HERO_EVENT_END ).msg;
		} else if( heroDungeon.getQuestion() != null ) {
			// Formats the questionnaire number with displayNo through UIFormat.replaceCount, then
			// appends a second locale message.
			_labelUnderAggreagte.text = UIFormat.replaceCount( locale.get( LocaleDef.HERO.HERO_QUESTIONNAIRE_NUMBER ).msg, heroDungeon.displayNo ) + locale.get( LocaleDef.HERO.HERO_EVENT_ERR23 ).msg;
		} else {
			_labelUnderAggreagte.text = locale.get( LocaleDef.HERO.HERO_ACCEPTANCE_PROCESSING ).msg;
		}

		_labelAudienceCount.text = UIFormat.replaceCount( locale.get( LocaleDef.HERO.HERO_BUNDLECOUNT ).msg, heroDungeon.audienceCount );
	}

	override public void setParam( AbstractPrefabParam prefabParam ) {
		PublicViewingCockpitBottomObjectParam param = prefabParam as PublicViewingCockpitBottomObjectParam;
		// A param of another type is ignored and leaves the position unchanged.
		if( param == null ) {
			return;
		}

		transform.localPosition = param.localPosition;
	}

	void Start() {
		Sys.assert( _labelAudienceCount != null, "label Audience Count is null." );
		Sys.assert( _labelUnderAggreagte != null, "label Under Aggreagte is null." );

		MasterLocaleDriver locale = DataManager.getInstance().masterLocale;

		_labelUnderAggreagte.text = locale.get( LocaleDef.HERO.HERO_ACCEPTANCE_PROCESSING ).msg;
		_labelAudienceCount.text = UIFormat.replaceCount( locale.get( LocaleDef.HERO.HERO_BUNDLECOUNT ).msg, 1 );
	}
}
