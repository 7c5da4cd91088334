/*
 * Collects incoming URLs as AbstractURLScheme objects. receiveUrl parses each URL, looks up its
 * lower-cased host in HOST_TYPES, and appends whatever that host's factory builds; URLs with
 * unknown hosts are dropped. Callers read pending schemes oldest first or by type, and remove them
 * once handled.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class URLSchemeReceiver : MonoBehaviour {
	private static readonly Hashtable HOST_TYPES = new Hashtable() {
        { "external_collabo", new Func<string, AbstractURLScheme>( (str) => new URLSchemeCollabo( str ) ) },
	};

	private List<AbstractURLScheme> _urlSchemes = new List<AbstractURLScheme>();

	public AbstractURLScheme getUrlScheme() {
		if ( this._urlSchemes.Count <= 0 ) {
			return null;
		}

		return this._urlSchemes.First();
	}

	public AbstractURLScheme getUrlSchemeByType( AbstractURLScheme.TYPE type ) {
		if ( this._urlSchemes != null ) {
			foreach ( AbstractURLScheme urlScheme in this._urlSchemes ) {
				if ( urlScheme.type != type ) {
					continue;
				}

				return urlScheme;
			}
		}

		return null;
	}

	public void removeUrlScheme( AbstractURLScheme urlScheme ) {
		// Removal is by reference, since AbstractURLScheme does not override Equals.
		if ( !this._urlSchemes.Contains( urlScheme ) ) {
			return;
		}

		this._urlSchemes.Remove( urlScheme );
	}

	private void receiveUrl( string url ) {
		this.addUrlScheme( url );
	}

	private void addUrlScheme( string url ) {
		// new Uri throws UriFormatException for a malformed or relative URL.
		Uri uri = new Uri( url );

		string host = uri.Host.ToLower();
		if ( !HOST_TYPES.ContainsKey( host ) ) {
			return;
		}

		object obj = HOST_TYPES[ host ];
		Func<string, AbstractURLScheme> newFunc = obj as Func<string, AbstractURLScheme>;
		if ( newFunc == null ) {
			return;
		}

		// Duplicate URLs are kept as separate entries.
		this._urlSchemes.Add( newFunc( url ) );
	}

}
