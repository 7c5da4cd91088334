/*
 * Keeps a group of card-type cells in step by marking those whose type equals the chosen one and
 * clearing the rest.
 */
using UnityEngine;

public class BattleHandCardTypeController : MonoBehaviour {
	[SerializeField] private BattleHandCardTypeCell[] _cells = null;

	public void select(PossessionCard.TYPE type) {
		// Null array entries are skipped; each cell still applies its own enabled check.
		foreach(BattleHandCardTypeCell cell in _cells) {
			if(cell == null) {
				continue;
			}

			cell.select(cell.type == type);
		}
		return;
	}

	//==============================
	// MonoBehaviourメソッド
	//==============================
	private void Start() {
		Sys.assert(_cells != null, "cells is null.");
		return;
	}
}
