/*
 * Server save-data type whose deserializeServerSave ignores its input, so nothing here sets
 * _nativeToken.
 */
using System.Collections.Generic;

public class Session: AbstractData, IServerSaveData
{
	private string _nativeToken;

	public Session()
	{
	}

	// server -> native : セーブデータデシリアライズ
	public void deserializeServerSave(Dictionary<string, object> data)
	{
	}

}
