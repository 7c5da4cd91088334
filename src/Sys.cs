using UnityEngine;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;


public static class Sys {
	//========================
	// private.
	//========================
	static event Application.LogCallback _logCallback;


	//========================
	// public.
	//========================
	static Sys() {
		// Starts with an empty handler so handleLog never invokes a null event.
		_logCallback = ( condition, stackTrace, type ) => {};

		// Threaded callback: handlers may run off the main thread and must not touch Unity
		// objects.
		Application.RegisterLogCallbackThreaded( handleLog );
	}


	/// <summary>
	/// A failed condition goes to SmartBeat as an error; execution continues only if throwError
	/// returns.
	/// </summary>
	public static void assert( bool condition, string message ) {
		if( !condition ) {
			SmartBeat.SmartBeat.throwError( message );
		}
	}


	/// <summary>
	/// Reports an error the way a failed assert does.
	/// </summary>
	public static void err( string message ) {
		SmartBeat.SmartBeat.throwError( message );
	}


	/// <summary>
	/// Leaves a log line; the crash reports keep it as a breadcrumb.
	/// </summary>
	public static void lf( string message ) {
		SmartBeat.SmartBeat.leaveBreadcrumb( message );
	}


	public static void addLogCallback( Application.LogCallback cb )	{
		if ( cb == null )  {
			return;
		}

		_logCallback += cb;
	}


	public static void clearLogCallback() {
		// Reset to an empty handler rather than null for the same reason as in the constructor.
		_logCallback  = ( condition, stackTrace, type ) => {};
	}


	//========================
	// private.
	//========================
	static void handleLog( string condition, string stackTrace, LogType type ) {
		_logCallback( condition, stackTrace, type );
	}
}
