/*
 * Tracks tutorial progress in two ways. A local map from TutorialDef.ID to a completed flag is
 * saved by enum name. A tutorial-end flag and a highest tutorial id come from the server. The map
 * supports complete, reset and isComplete, while the numeric id only ever rises, through
 * complete(uint), which the server load uses. isVisitedUnionBase reads true once the tutorial has
 * ended, whatever its stored flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//プレイヤーのチュートリアルパラメータ
public class PlayerTutorialState : AbstractData, ILocalSaveData, IServerSaveData {
    //--------------------------------------------------------------------------------
    //メンバ変数
    //--------------------------------------------------------------------------------
    private Dictionary<TutorialDef.ID, bool> _state = new Dictionary<TutorialDef.ID, bool>();
    //サーバで保持している値
    private bool _isTutorialEnd;
    private uint _tutorialId;
    private bool _isVisitedUnionBase;

    public bool isTutorialEnd { get { return this._isTutorialEnd; } }
    public uint tutorialId { get { return this._tutorialId; } }
    /// <summary>
    /// Computed on each read by asking the tutorial master for the id that follows the current one.
    /// </summary>
    public uint nextTutorialId { get { return DataManager.getInstance().masterTutorial.getNextTutorialId(this._tutorialId); } }
    public bool isVisitedUnionBase {
        get { return this._isTutorialEnd ? this._isTutorialEnd : this._isVisitedUnionBase; }
        set { this._isVisitedUnionBase = value; }
    }

    public PlayerTutorialState() {
        // The map is always empty when this body runs, so the check passes and every integer from
        // 0 to ULTIMA's value is marked complete; init clears these marks again.
        if (!this.isComplete(TutorialDef.ID.ULTIMA)) {
            for (int i = 0; i <= (int)TutorialDef.ID.ULTIMA; ++i) {
                this.complete((TutorialDef.ID)i);
            }
        }
    }
    public void init() {
        this._state.Clear();
    }
    public void deserializeServerSave(Dictionary<string, object> data) {
        DataParser.parse<bool>(data, "isTutorialEnd", delegate (bool v) { this._isTutorialEnd = v; });
        DataParser.parse<uint>(data, "tutorialId", delegate (uint v) { this.complete(v); });
    }
    public void serializeLocalSave(Dictionary<string, object> dstData) {
        foreach (KeyValuePair<TutorialDef.ID, bool> kv in this._state) {
            dstData[kv.Key.ToString()] = kv.Value;
        }
    }
    public void deserializeLocalSave(Dictionary<string, object> srcData) {
        foreach (KeyValuePair<string, object> kv in srcData) {
            // Enum.Parse throws for a key that is neither a member name nor a number.
            TutorialDef.ID id = (TutorialDef.ID)System.Enum.Parse(typeof(TutorialDef.ID), kv.Key);
            //既に完了している場合は更新しない
            if (this._state.ContainsKey(id) && this._state[id]) {
                continue;
            }
            this._state[id] = (bool)Convert.ChangeType(kv.Value, typeof(bool));
        }
        // After loading, these five flags are set to false whatever the save held, including any
        // that were already true in memory.
        this._state[TutorialDef.ID.FIRST_INVITE_USED] = false;
        this._state[TutorialDef.ID.FIRST_VISITED_ULTIMA] = false;
        this._state[TutorialDef.ID.FIRST_IMMORTAL] = false;
        this._state[TutorialDef.ID.FIRST_ETERNAL] = false;
        this._state[TutorialDef.ID.FIRST_SAVING_BARD] = false;
    }

    public void complete(TutorialDef.ID tutorialId) {
        if (this._state.ContainsKey(tutorialId)) {
            this._state[tutorialId] = true;
        } else {
            this._state.Add(tutorialId, true);
        }
    }
    public bool isComplete(TutorialDef.ID tutorialId) {
        return (this._state.ContainsKey(tutorialId) && this._state[tutorialId]);
    }
    public void reset(TutorialDef.ID tutorialId) {
        if (this._state.ContainsKey(tutorialId)) {
            this._state[tutorialId] = false;
        } else {
            this._state.Add(tutorialId, false);
        }
    }

    public void complete(uint tutorialId) {
        // Keeps the maximum: with 5 stored, complete(3) is ignored and complete(7) stores 7.
        if(this._tutorialId >= tutorialId) {
            return;
        }
        this._tutorialId = tutorialId;
    }
}
