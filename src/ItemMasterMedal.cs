/*
 * Revival item whose master effectParams also carry a ranking id at index 2 and a bonus rate at
 * index 3.
 */
using UnityEngine;

/// <summary>
/// ランキングボーナスを与えるアイテム.
/// </summary>
public class ItemMasterMedal : ItemRevival {

	public const int PARAM_IDX_RANKING_ID = 2;	// パラメータリスト上のランキングIDのインデックス
	public const int PARAM_IDX_BONUS_RATE = 3;	// パラメータリスト上のボーナス倍率のインデックス

	public ItemMasterMedal(MasterItem m) : base(m) {
	}

	public uint effectRankingId {
		get{ return (uint)this.m.effectParams [PARAM_IDX_RANKING_ID]; }
	}

	public float rankingBonusRate {
		// Dividing by 1.0f only converts to float without scaling, so 150 reads as 150.0.
		get{ return this.m.effectParams [PARAM_IDX_BONUS_RATE] / 1.0f; }
	}
}
