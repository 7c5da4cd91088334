/*
 * Picks one action at random, with a chance proportional to its weight, and invokes it.
 */
using System;
using UnityEngine;

/**
 * @brief ランダム値と指定した値のテーブル機能
 */
public class RandomWeight {

	/**
	 * @brief 重みづけするオブジェクト
	 */
	public class WeightAction {
		System.Action _action;
		int _weight;
		public WeightAction( System.Action action, int weight ) {
			_action = action;
			_weight = weight;
		}

		public System.Action action { get { return _action; } }
		public int weight { get { return _weight; } }
	}

	public static void exec( WeightAction[] actions ) {
		int weightMax = 0;
		foreach( var v in actions ) {
			weightMax += v.weight;
		}

		// The draw is in [0, total). With weights 1 and 3 the total is 4: a draw of 0 runs the
		// first action and 1 to 3 run the second.
		int hitValue = UnityEngine.Random.Range( 0, weightMax );

		int weightOffset = 0;
		foreach( var v in actions ) {
			weightOffset += v.weight;
			if( hitValue < weightOffset ) {
				v.action();
				return;
			}
		}

		Sys.assert( false, "It is something wrong value in weight." );
		return;
	}
}
