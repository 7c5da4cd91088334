using UnityEngine;
using System;

public class DebugTimer {

	#region static methods

	/// <summary>
	/// Runs the action and always returns 0.
	/// </summary>
	public static float getCallActionTime( Action act ) {
		if ( act == null ) {
			return 0f;
		}

		act();

		return 0f;
	}

	#endregion

	#region methods

	// API

	public DebugTimer() {
	
	}


	#endregion

}
