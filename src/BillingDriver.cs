using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 課金関連の情報を管理するドライバー.
/// </summary>
public class BillingDriver : AbstractDriver,
ILocalSaveDriver
{
    /// <summary>
    /// The _billing data.
    /// </summary>
    private BillingData _billingData = new BillingData();

    /// <summary>
    /// Initializes a new instance of the <see cref="BillingDriver" /> class.
    /// </summary>
    public BillingDriver()
		: base(new DRIVER_TYPE[] {
			DRIVER_TYPE.LOCAL_SAVE,
		})
    {
        return;
    }

	/// <summary>
	/// ローカルセーブのキー.
	/// </summary>
	/// <value>ローカルセーブのキー</value>
	public string saveKey
	{
		get
		{
			// Local-save slot for receipt data; must stay distinct from the other drivers' keys
			// such as "battle" and "dungeon".
			return "billing";
		}
	}

    /// <summary>
    /// 課金状態データ取得.
    /// </summary>
    /// <returns>The datas.</returns>
    public override List<AbstractData> getDatas()
    {
        var datas = new List<AbstractData>();
        datas.Add(_billingData);
        return datas;
    }

    /// <summary>
    /// ローカルセーブデータのシリアライズ処理.
    /// </summary>
    /// <returns>処理の列挙子</returns>
    /// <param name="datas"></param>
    public IEnumerator updateToLocalSave(Dictionary<string, object> datas)
    {
        _billingData.serializeLocalSave(datas);
        yield break;
    }

    /// <summary>
    /// ローカルセーブデータのデシリアライズ処理.
    /// </summary>
    /// <returns>The to local save.</returns>
    /// <param name="datas">Datas.</param>
    public IEnumerator updateFromLocalSave(Dictionary<string, object> datas)
    {
        _billingData.deserializeLocalSave(datas);
        yield break;
    }

    /// <summary>
    /// Returns the live instance, so callers' edits go straight into the next local save.
    /// </summary>
    public BillingData getData()
    {
        return _billingData;
    }

    /// <summary>
    /// Empties receipt and signature in place rather than replacing the object, so references taken
    /// from getData see the cleared values.
    /// </summary>
    public void clearData()
    {
        _billingData.receipt = string.Empty;
        _billingData.signature = string.Empty;
    }
}
