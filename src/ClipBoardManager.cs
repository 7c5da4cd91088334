/*
 * Singleton that initializes the native clipboard on Start and forwards text reads and writes to
 * it.
 */
using UnityEngine;

public class ClipBoardManager : SingletonBase<ClipBoardManager>
{
	public void setText(string text) {
		AbstractClipBoardHelper.setTextClipBoard(text);
	}
	
	public string getText() {
		return AbstractClipBoardHelper.getTextClipBoard();
	}
	
	void Start () {
		AbstractClipBoardHelper.initClipBoard();
	}
}
