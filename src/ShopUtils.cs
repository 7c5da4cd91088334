/*
 * Decides whether a shop sale item is shown and whether it can be bought, and totals its contents
 * by gift type. isBuyEnabled builds on isDispEnabled and adds the per-sale purchase limit, and
 * isContaintsItemByType builds on getItemCountByType. Both checks read the local player's purchase
 * counts and tutorial state from DataManager.
 */
using UnityEngine;
using System;

/**
 * @brief ショップ関連のユーティリティ
 */
public static class ShopUtils {

	/**
	 * @brief 表示判定
	 * @param saleItem 対象のアイテム
	 * @return 判定
	 */
	public static bool isDispEnabled(MasterShopSaleItem saleItem) {
		if (saleItem == null) {
			return false;
		}
		if (saleItem.isSalesStart == false) {
			return false;
		}
		if (saleItem.isEndOfSale == true) {
			return false;
		}

		var dm = DataManager.getInstance();

		var player = dm.player.getMine();

		var itemPack = saleItem.itemPack;

		// 購入済みの商品が必要なものが購入済みかを判定する

		if (itemPack.isExistpurchaseItemPackId) {
			// 購入商品がない = 商品起因では表示判定にならないならfalse
			// 商品群と購入数
			var buyCountList = player.getShopSaleItemBuyCounts();
			// When the pack requires earlier purchases, a player with no recorded purchases at all
			// fails immediately.
			if (buyCountList.Count <= 0) {
				return false;
			}

			// 要求された商品群に一つでも要求を満たさないものがあるならfalse
			var masterShop = dm.masterShop;
			foreach (var itemPackIdAndCount in saleItem.itemPack.purchaseItemPackIds) {
				// key がitemPack.purchaseItemPackIdに対応
				var itemPackId = itemPackIdAndCount.Key;

				// value が必要な購入数に対応
				var reqCount = itemPackIdAndCount.Value;

				// 購入済み判定をする商品群のsaleIdを取り出す
				var targetSaleIdList = masterShop.getSaleItemIds(itemPackId);
				// Every sale id of every required pack must have at least the required count; if
				// pack 10 needs 2 and its sales have counts 3 and 1, the item is hidden.
				if (targetSaleIdList == null) {
					return false;
				}

				// 購入済み判定する商品群のsaleIdについて購入カウントが足りるか調べる
				// 1つでも足りないsale idがあればfalse
				foreach (var targetSaleId in targetSaleIdList) {

					uint buyCount;
					if (!buyCountList.TryGetValue(targetSaleId, out buyCount)) {
						return false;
					}

					if (buyCount < reqCount) {
						return false;
					}
				}
			}
		}

		// 未クリアならエールトークンの購入も非表示
		if (!player.playerTutorialState.isComplete(TutorialDef.ID.NEXT_DUNGEON)) {
			// Until the NEXT_DUNGEON tutorial is complete, any pack containing an item whose
			// effect adds a character is hidden.
			var itemDriver = dm.masterItem;
			foreach (var saleContent in itemPack.items) {

				if (Gift.TYPE.ITEM != saleContent.contentType) {
					continue;
				}

				var item = itemDriver.get(saleContent.contentId);
				if (MasterItem.EFFECT_TYPE.ADD_CHARACTER != item.effectType) {
					continue;
				}

				return false;
			}
		}

		return true;
	}

	/**
	 * @brief 購入表示判定
	 * @param saleItem 対象のアイテム
	 * @return 判定
	 */
	public static bool isBuyEnabled(MasterShopSaleItem saleItem) {

		if (!isDispEnabled(saleItem)) {
			return false;
		}

		var player = DataManager.getInstance().player.getMine();

		var itemPack	= saleItem.itemPack;
		var saleItemId	= saleItem.saleItemId;

		// 購入可能数が有限でない
		if( !itemPack.isBuyCountLimited ) {
			return true;
		}

		// 購入可能数が有限かつしたことがある
		// 購入限界に達しているか
		if( !player.isExistShopSaleItemBuyCount( saleItemId ) ) {
			return true;
		}

		// A limited item stays buyable while its count is below the limit; with a limit of 3,
		// counts 0 to 2 pass and 3 fails.
		if( player.getShopSaleItemBuyCount(saleItemId) < itemPack.buyCountLimit ) {
			return true;
		}

		return false;
	}

	/**
	 * @brief セールが持つ商品を合計する
	 * @param saleItem セール商品
	 * @param type 指定する商品の種類
	 * @return 指定した商品数
	 */
	public static uint getItemCountByType(MasterShopSaleItem saleItem, Gift.TYPE type) {
		if (saleItem == null) {
			return 0;
		}

		uint itemCount	= 0;

		var itemPack = saleItem.itemPack;
		foreach (var item in itemPack.items) {
			if (item.contentType != type) {
				continue;
			}

			// Only contents matching the requested type add their count; a null sale item gives 0.
			itemCount += item.count;
		}

		return itemCount;
	}

	/**
	 * @brief セールに指定した商品種別はあるか?
	 * @param saleItem セール商品
	 * @param type 指定する商品の種類
	 * @return 判定
	 */
	public static bool isContaintsItemByType(MasterShopSaleItem saleItem, Gift.TYPE type) {
		return getItemCountByType(saleItem, type) != 0;
	}
}
