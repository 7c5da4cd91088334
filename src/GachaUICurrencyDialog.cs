/*
 * Extends the currency dialog with a second currency, the holding of item 3001. Start hides the
 * base money display, sets the item's image and caches the count. Each updateLabels call passes
 * the cached and current counts to updateLabel and stores the value it returns as the new cache.
 */
using UnityEngine;

public class GachaUICurrencyDialog : CurrencyDialog
{
	// 通貨2
	[SerializeField]
	private UILabel _secondCurrency;
	
	[SerializeField]
	private TreasureImage _secondCurrencyImage;
	
	private uint _secondCurrencCount;
	
	protected override void Start() {
		base.Start();
		
		Sys.assert( _secondCurrency != null, "secondCurrency is null." );
		Sys.assert( _secondCurrencyImage != null, "secondCurrencyImage is null." );
		
		setActiveMoney( false );
		
		MasterItem item = SingletonBase<DataManager>.getInstance().masterItem.get( 3001u );
		_secondCurrencyImage.set( item, AbstractTreasureImage.IMAGE_SIZE.MIDDLE );
		
		_secondCurrencCount = _mine.getItemCnt( 3001u );
		_secondCurrency.text = _secondCurrencCount.ToString();
	}
	
	protected override void updateLabels() {
		base.updateLabels();
		_secondCurrencCount = updateLabel( _secondCurrency, _secondCurrencCount, _mine.getItemCnt( 3001u ) );
	}
}
