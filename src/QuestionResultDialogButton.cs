/*
 * A result row for a question choice, showing the choice text, an optional vote count with a
 * suffix, a highlight animation and an adopted-choice tint.
 */
using UnityEngine;

public class QuestionResultDialogButton : MonoBehaviour {
	[SerializeField]
	protected UILabel _label;
	[SerializeField]
	protected UILabel _voteLabel;
	
	[SerializeField]
	private GameObject _highLightParent;
	
	[SerializeField]
	private TweenersPlayer _highLightPlayer;
	
	[SerializeField]
	private UISprite[] _highLightSprite;
	
	[SerializeField]
	private Color _adoptColor;

	public void setChoiceInfo(QuestionChoice choice) {
		_label.text = choice.getChoiceText();
	}

	public void setVoteValue(uint value) {
		_voteLabel.gameObject.SetActive(true);
		// The vote label starts hidden and is only shown when a value arrives; the suffix comes
		// from the locale master data.
		_voteLabel.text = value.ToString() + SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.SYMBOL.DAT).msg;
	}

	public void sethighLight() {
		// The highlight group is activated before its tweeners start, so the animation plays
		// visibly.
		_highLightParent.gameObject.SetActive(true);
		_highLightPlayer.playStartTweenerList();
	}

	public void setAdoptColor() {
		// Every highlight sprite receives the same inspector-set color.
		foreach(UISprite sprite in _highLightSprite){
			sprite.color = _adoptColor;
		} 
	}

	void Start() {
		Sys.assert(_label != null, "label is null.");
		Sys.assert(_voteLabel != null, "vote label is null.");
		Sys.assert(_highLightParent != null, "highLight is null.");
		Sys.assert(_highLightPlayer != null, "highLight Player is null.");
		Sys.assert(_highLightSprite != null, "highLight Sprite is null.");
	}
}
