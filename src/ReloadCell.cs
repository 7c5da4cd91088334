/*
 * List cell showing a possessed card's name, its rarity and its remaining reload wait. When
 * clicked, it passes itself to the assigned callback, if there is one.
 */
using UnityEngine;

public class ReloadCell : MonoBehaviour
{
	public delegate void OnClickCell(ReloadCell cell);
	
	[SerializeField]
	private UILabel			_labelName;
	
	[SerializeField]
	private UILabel			_labelReload;
	
	private OnClickCell		_callback;
	private PossessionCard	_card;
	
	public ReloadCell(){}
	
	public OnClickCell callback {
		get {
			return _callback;
		}
		set{
			_callback = value;
		}
	}
	public PossessionCard card {
		get {
			return _card;
		}
	}
	
	public void setCardInfo(PossessionCard card)
	{
		_card = card;
		// The name label shows the name followed by the rarity in parentheses; card must not be
		// null, since its fields are read directly.
		_labelName.text = card.data.m.name + "(" + card.data.m.rarity.ToString() + ")";
		_labelReload.text = "リロード残:"+card.dispReloadWait.ToString();
	}
	public void onClick()
	{
		if( _callback != null ){
			_callback( this );
		}
	}
	void Start()
	{
		Sys.assert( _labelName != null, "Name Label is null.");
		Sys.assert( _labelReload != null, "Reload Label is null.");
		
	}
}
