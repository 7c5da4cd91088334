using UnityEngine;
using System;

public static class DebugUtils {

	public enum HX_LOG_TYPE {
		ALL,
		NETWORK,
	}

	#region static methods

	public static void poolLog( string condition, string stackTrace, UnityEngine.LogType type ) {
	}

	public static void addPoolLog( string log, HX_LOG_TYPE hxLogType, UnityEngine.LogType logType = UnityEngine.LogType.Log ) {
	}

	public static void onGUILayout( HX_LOG_TYPE logType ) {
	}


	#region Log

	public static void logN( System.Object message, bool force = false ) {
	}
	
	public static void logW( System.Object message ) {
	}
	
	public static void logE( System.Object message ) {
	}

	#endregion

	#endregion

}
