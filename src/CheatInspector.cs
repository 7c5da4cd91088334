/*
 * isCheatable always returns false, because the private flag starts false and this class never
 * assigns it.
 */
using UnityEngine;
using System;

public class CheatInspector {

	private static Boolean _isCheat = false;

	public static bool isCheatable() {
		return _isCheat;
	}
	
}
