/*
 * Asset holding per-error dialog titles and messages, plus a default title, a default message and
 * a button label. The lookups fall back to the defaults when an error has no entry.
 */
using UnityEngine;
using System;

public class ErrorMessages : ScriptableObject
{
	[Serializable]
	private class Message
	{
		[SerializeField]
		private ErrorManager.ERROR	_error;
		public ErrorManager.ERROR	error { get{ return _error; } }
		[SerializeField]
		private	string				_title		= string.Empty;
		public string				title { get{ return _title; } }
		[SerializeField,Multiline]
		private	string				_msg		= string.Empty;
		public string				msg { get{ return _msg; } }
	}
	[SerializeField]
	private Message[]					_msgs;
	[SerializeField]
	private string						_dialogTitle = string.Empty;
	public string						dialogTitle { get { return _dialogTitle; } }
	[SerializeField]
	private string						_dialogSingleBtn = string.Empty;
	public string						dialogSingleBtn { get{ return _dialogSingleBtn; } }
	[SerializeField,Multiline]
	private string						_defaultMsg = string.Empty;

	public string findTitle( ErrorManager.ERROR error )
	{
		// Linear scan in which the first entry for the error wins. Its title is returned even when
		// empty, so only errors without any entry get the default title.
		string title = _dialogTitle;
		if( _msgs != null )
		{
			foreach( Message msg in _msgs )
			{
				if( msg.error == error )
				{
					title = msg.title;
					break;
				}
			}
		}
		return title;
	}
	public string findMsg( ErrorManager.ERROR error )
	{
		// Same rule as findTitle: the first matching entry wins, falling back to the default
		// message.
		string msg = _defaultMsg;
		if( _msgs != null )
		{
			foreach( Message m in _msgs )
			{
				if( m.error == error )
				{
					msg = m.msg;
					break;
				}
			}
		}
		return msg;
	}
}
