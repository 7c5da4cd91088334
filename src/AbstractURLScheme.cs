/*
 * Base for a received URL: a type tag and the URL text, both fixed at construction and read-only
 * afterwards.
 */
using UnityEngine;

public abstract class AbstractURLScheme {

	public enum TYPE {
		COLLABO,
	}

	private TYPE _type;
	private string _url = string.Empty;

	protected AbstractURLScheme( TYPE type, string url ) {
		this._type = type;
		this._url = url;
	}

	public TYPE type {
		get { return this._type; }
	}
	public string url {
		get { return this._url; }
	}

}
