/*
 * Records which stories of each STORY_TYPE the player has completed, using one Hashtable per type
 * that maps a uint story id to a bool. init resets the state to one empty table per type. complete
 * and isComplete go through getState, which creates a missing table on demand. Local save stores
 * each type under its enum name with ids as strings, and loading parses both back and merges them
 * into the existing tables.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//プレイヤーのストーリーパラメータ
public class PlayerStoryState : AbstractData, ILocalSaveData {
	//--------------------------------------------------------------------------------
	//enum
	//--------------------------------------------------------------------------------
	public enum STORY_TYPE {
		LOST,
		EX_RANKER,
	}

	//--------------------------------------------------------------------------------
	//メンバ変数
	//--------------------------------------------------------------------------------
	private Hashtable _storyStates = new Hashtable();
	public PlayerStoryState() {
	}
	public void init() {
		this._storyStates.Clear();
		foreach (STORY_TYPE t in EnumExtension.Values<STORY_TYPE>()) {
			this._storyStates.Add(t, new Hashtable());
		}
	}

	//コールバック：ローカルセーブ
	public void serializeLocalSave(Dictionary<string, object> dstData) {
		foreach (STORY_TYPE t in EnumExtension.Values<STORY_TYPE>()) {
			if(!this._storyStates.ContainsKey(t)) {
				continue;
			}
			string storyTypeKey = t.ToString();
			Dictionary<string, object> storys = new Dictionary<string, object>();
			//以下のループ文ではStringに変換してkeyを一致させている
			foreach (DictionaryEntry storyState in (this._storyStates[t] as Hashtable)) {
				storys.Add(storyState.Key.ToString(), storyState.Value);
			}
			if(!dstData.ContainsKey(storyTypeKey)) {
				dstData.Add(storyTypeKey, null);
			}
			dstData[storyTypeKey] = storys;
		}
	}

	//コールバック：ローカルセーブ
	public void deserializeLocalSave(Dictionary<string, object> srcData) {
		foreach (KeyValuePair<string, object> storyTypeData in srcData) {
			STORY_TYPE srcStoryType = EnumExtension.Parse<STORY_TYPE>(storyTypeData.Key);
			if(!this._storyStates.ContainsKey(srcStoryType)) {
				this._storyStates.Add(srcStoryType, new Hashtable());
			}
			Hashtable storyStates = this._storyStates[srcStoryType] as Hashtable;
			foreach (KeyValuePair<string, object> storyData in (storyTypeData.Value as Dictionary<string, object>)) {
				// Ids are parsed back to uint so that the boxed keys equal the uint ids used by
				// complete and isComplete; a boxed int key would never match them.
				uint key = uint.Parse(storyData.Key);
				if(!storyStates.ContainsKey(key)) {
					storyStates.Add(key, false);
				}
				// Convert.ChangeType turns the stored object into a bool, for example a boolean
				// true or the string "True". A value it cannot convert throws.
				storyStates[key] = Convert.ChangeType(storyData.Value, typeof(bool));
			}
		}
	}

	//ストーリー完了
	public void complete(STORY_TYPE type, uint id) {
		Hashtable stories = this.getState(type);
		if (stories.ContainsKey(id)) {
			stories[id] = true;
		}
		else {
			stories.Add(id, true);
		}
	}

	//完了確認
	public bool isComplete(STORY_TYPE type, uint id) {
		Hashtable stories = this.getState(type);
		if (stories == null) {
			return false;
		}
		return (stories.ContainsKey(id) && (bool)stories[id]);
	}

	private Hashtable getState(STORY_TYPE type) {
		// Rejects values outside the enum before a table is created for them.
		Sys.assert(EnumExtension.IsDefined<STORY_TYPE>(type), "unknown story type. " + type);
		if(!this._storyStates.ContainsKey(type)) {
			this._storyStates.Add(type, new Hashtable());
		}
		return this._storyStates[type] as Hashtable;
	}
}
