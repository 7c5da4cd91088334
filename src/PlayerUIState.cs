/*
 * Keeps a UI button state id for each type. Local save writes each type as its integer value in
 * string form, and loading parses it back the same way. A type that was never set reports
 * AbstractMasterUIButtonStateBase.DEFAULT_ID, and updateUIState overwrites an existing entry or
 * adds a new one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//プレイヤーのUI状態情報
public class PlayerUIState : AbstractData, ILocalSaveData, IServerSaveData {
	//--------------------------------------------------------------------------------
	//メンバ変数
	//--------------------------------------------------------------------------------
	//全タイプの初期値は設定しない
	private Dictionary<AbstractMasterUIButtonStateBase.TYPE, uint> _state = new Dictionary<AbstractMasterUIButtonStateBase.TYPE, uint>();

	public PlayerUIState() {
	}
	// 状態をすべて消す(初期値は設定しない)
	public void init() {
		this._state.Clear();
	}
	public void deserializeServerSave(Dictionary<string, object> data){}
	public void serializeLocalSave(Dictionary<string, object> dstData) {
		foreach (KeyValuePair<AbstractMasterUIButtonStateBase.TYPE, uint> kv in this._state) {
			// Writing the integer rather than the name matches deserializeLocalSave, which
			// converts each key to int with Convert.ChangeType.
			dstData[((int)kv.Key).ToString()] = kv.Value;
		}
	}

	public void deserializeLocalSave(Dictionary<string, object> srcData) {
		foreach (KeyValuePair<string, object> kv in srcData) {
			AbstractMasterUIButtonStateBase.TYPE type = (AbstractMasterUIButtonStateBase.TYPE)Convert.ChangeType(kv.Key, typeof(int));
			// Loaded entries overwrite matching types; types absent from the save keep their
			// current ids.
			this._state[type] = (uint)Convert.ChangeType(kv.Value, typeof(uint));
		}
	}

	public uint getUIState(AbstractMasterUIButtonStateBase.TYPE type) {
		// A type that was never set is at the initial data's state.
		uint id;
		return this._state.TryGetValue(type, out id) ? id : AbstractMasterUIButtonStateBase.DEFAULT_ID;
	}

	public void updateUIState(AbstractMasterUIButtonStateBase.TYPE type , uint id) {
		this._state[type] = id;
	}
}
