/*
 * Keeps a group of formation-type cells in step: select marks the cells whose type equals the
 * given one and clears the rest.
 */
using UnityEngine;

public class BattleHandCardFormationTypeController : MonoBehaviour {
	[SerializeField] private BattleHandCardFormationTypeCell[] _cells = null;

	public void select(MasterFormationCard.FORMATION_TYPE type) {
		// Null slots in the inspector array are skipped rather than treated as errors.
		foreach(BattleHandCardFormationTypeCell cell in _cells) {
			if(cell == null) {
				continue;
			}

			// Passing false to the others clears any earlier selection, so one click leaves a
			// single highlighted type.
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
