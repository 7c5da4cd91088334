/*
 * Lets an object write its state into, and read it back from, a string-keyed dictionary.
 */
using System.Collections.Generic;

// ローカルセーブデータ
public interface ILocalSaveData
{
	void serializeLocalSave(Dictionary<string, object> dstData);
	void deserializeLocalSave(Dictionary<string, object> srcData);
}
