/*
 * Base for character-creation UI pieces. It exposes the inspector-assigned button array through
 * the interface, and its frame-in, frame-out and hide calls do nothing here.
 */
using UnityEngine;

/**
 キャラメイクUIオブジェクト 基底クラス
 */
public abstract partial class AbstractCharaMakeUIObject : ICharaMakeUIObject
{
	[SerializeField]
	protected CharaMakeUI.Button[]	_buttons = null;


	//====================================================================
	// ICharaMakeUIObject
	public			CharaMakeUI.Button[]	buttons	{ get { return _buttons; } }

	public void		frameIn() {}
	public void		frameOut() {}
	public void		undisp() { }
	//====================================================================

}
