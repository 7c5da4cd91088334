/*
 * Unity component that drives a native web view through the AndroidSystemPlugin library. Init
 * creates the native instance with this GameObject's name and keeps its handle in _webView. Every
 * other call checks that handle, reports through Sys.assert when it is zero, and then returns
 * without acting. CallFromJS and CallFromError forward a string to the callbacks given to Init,
 * and OnDestroy releases the native instance.
 */
using UnityEngine;
using System;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;


public class WebViewObject : MonoBehaviour {
    const string DLL_NAME = "AndroidSystemPlugin";

	/// <summary>
	/// Scripts for EvaluateJS that go back, forward and reload.
	/// </summary>
	public const string JS_BACK		= "history.back()";  
	public const string JS_FORWARD	= "history.forward()";  
	public const string JS_RELOAD	= "location.reload()";


	//==================================================
	// dll method.
	//==================================================
	[DllImport (DLL_NAME)]
	private static extern IntPtr webViewInit( string gameObjectName );

	[DllImport (DLL_NAME)]
	private static extern int webViewDestroy( IntPtr instance );

	[DllImport (DLL_NAME)]
	private static extern void webViewSetMargins( IntPtr instance, int left, int top, int right, int bottom );

	[DllImport (DLL_NAME)]
	private static extern void webViewSetVisibility( IntPtr instance, bool visibility );
	
	[DllImport (DLL_NAME)]
	private static extern void webViewLoadURL( IntPtr instance, string url, string postStr );

	[DllImport (DLL_NAME)]
	private static extern void webViewLoadData( IntPtr instance, string url, string data, string mimeType, string encoding );
	
	[DllImport (DLL_NAME)]
	private static extern void webViewEvaluateJS( IntPtr instance, string js );
	
	[DllImport (DLL_NAME)]
	private static extern string webViewGetURL( IntPtr instance );
	[DllImport (DLL_NAME)]
	private static extern void webViewDeleteAllCookies( IntPtr instance );


	/// <summary>
	/// Native handle, zero until Init succeeds.
	/// </summary>
	IntPtr _webView = IntPtr.Zero;

	Action< string > _jsCallback	= null;
	Action< int >    _errorCallback	= null;


	public void Init( Action<string> jsCallback = null, Action<int> errorCallback = null ) {
		_jsCallback		= jsCallback;
		_errorCallback	= errorCallback;

		_webView = webViewInit( name );
		// Init must run before any other method; a zero handle here leaves every later call as a
		// no-op.
		Sys.assert( _webView != IntPtr.Zero, "_webView is null." );
	}


    void OnDestroy() {
		Sys.assert( _webView != IntPtr.Zero, "_webView is null." );
		// Without a handle there is no native instance to release.
		if ( _webView == IntPtr.Zero ) return;

        webViewDestroy( _webView );
    }


    public void SetMargins( int left, int top, int right, int bottom ) {
		Sys.assert( _webView != IntPtr.Zero, "_webView is null." );
		if ( _webView == IntPtr.Zero ) return;

        webViewSetMargins( _webView, left, top, right, bottom );
    }


    public void SetVisibility( bool v ) {
		Sys.assert( _webView != IntPtr.Zero, "_webView is null." );
		if ( _webView == IntPtr.Zero ) return;

        webViewSetVisibility( _webView, v );
    }


    public void LoadURL( string url, string postStr ) {
		Sys.assert( _webView != IntPtr.Zero, "_webView is null." );
		if ( _webView == IntPtr.Zero ) return;

        // An empty or null postStr reaches the plugin as null.
        webViewLoadURL( _webView, url, !string.IsNullOrEmpty( postStr ) ? postStr : null );
    }


    public void EvaluateJS( string js ) {
		Sys.assert( _webView != IntPtr.Zero, "_webView is null." );
		if ( _webView == IntPtr.Zero ) return;

 		webViewEvaluateJS( _webView, js );
    }


	public string GetURL()	{
		Sys.assert( _webView != IntPtr.Zero, "_webView is null." );
		// Without a handle this returns an empty string, not null.
		if ( _webView == IntPtr.Zero ) return "";

		return webViewGetURL( _webView );
	}


	public void DeleteAllCookies()	{
		Sys.assert( _webView != IntPtr.Zero, "_webView is null." );
		if ( _webView == IntPtr.Zero ) return;

		webViewDeleteAllCookies( _webView );
	}


	/// <summary>
	/// Loads the downloaded body of a WWW request as page data, with the request URL passed as its
	/// address.
	/// </summary>
	public void loadData( WWW www, string mimeType = "text/html", string encoding = "UTF-8" )
	{
		loadData( www.url, www.text, mimeType, encoding );
	}


	public void loadData( string url,  string data, string mimeType = "text/html", string encoding = "UTF-8" )
	{
		Sys.assert( _webView != IntPtr.Zero, "_webView is null." );
		if ( _webView == IntPtr.Zero ) return;

		webViewLoadData( _webView, url, data, mimeType, encoding );
	}


	public void CallFromJS(string message) {
		// Does nothing when no JS callback was given to Init.
		if ( _jsCallback == null )	return;
		_jsCallback( message );
	}


	public void CallFromError(string errorCode) {
		if ( _errorCallback == null ) return;
		// The code arrives as text; int.Parse throws FormatException when it is not an integer.
		_errorCallback( int.Parse( errorCode ) );
	}
}
