/*
 * Read-only parameters for the non-billing buy dialog: the shop and sale item for the stone and
 * money paths, and a callback for switching the shop tab. A null sale item disables that
 * currency's buy button.
 */
using System;

public class ShopBuyNonBillingDialogParam : AbstractDialogParam {
  MasterShop _stoneShop;
  MasterShop _moneyShop;
  MasterShopSaleItem _stoneSaleItem;
  MasterShopSaleItem _moneySaleItem;
  /// <summary>
  /// The stone shortage dialog calls this with BILLING.
  /// </summary>
  Action<ShopDialog.TYPE> _selectShop;
  
  public ShopBuyNonBillingDialogParam(MasterShop stoneShop, MasterShopSaleItem stoneSaleItem,
                                      MasterShop moneyShop, MasterShopSaleItem moneySaleItem,
                                      Action<ShopDialog.TYPE> selectShop) {
    _stoneShop = stoneShop;
    _stoneSaleItem = stoneSaleItem;
    _moneyShop = moneyShop;
    _moneySaleItem = moneySaleItem;
    _selectShop = selectShop;
  }

  // ========================================================

  public MasterShop stoneShop { get { return _stoneShop; } }
  public MasterShop moneyShop { get { return _moneyShop; } }
  public MasterShopSaleItem stoneSaleItem { get { return _stoneSaleItem; } }
  public MasterShopSaleItem moneySaleItem { get { return _moneySaleItem; } }
  public Action<ShopDialog.TYPE> selectShop { get { return _selectShop; } }
}
