/*
 * Holds one Auth record, created up front, and refreshes it in place from server-save responses;
 * getDatas and get both hand out that same instance.
 */
using System.Collections.Generic;

public class AuthDriver : AbstractDriver, IServerSaveDriver
{
	private Auth _auth = new Auth();

	public AuthDriver() : base(AbstractDriver.DRIVER_TYPE.SERVER_SAVE)
	{
	}

	/// <summary>
	/// Returns a new list on each call, holding the single Auth or nothing if the field is null.
	/// </summary>
	public override List<AbstractData> getDatas()
	{
		List<AbstractData> list = new List<AbstractData>();
		if (this._auth != null)
		{
			list.Add(this._auth);
		}
		return list;
	}

	public void updateFromServerSave(object response)
	{
		// If response is not a string-keyed dictionary, the cast yields null, and that null is
		// passed on to deserializeServerSave.
		Dictionary<string, object> dictionary = response as Dictionary<string, object>;
		Sys.assert(this._auth != null, "auth is null.");
		this._auth.deserializeServerSave(dictionary);
	}

	public Auth get()
	{
		return this._auth;
	}
}
