/// <summary>
/// One purchasable product row from a CSV master: device type, price, paid and bonus amounts with
/// their display names, and an image name. The constructor requires a product ID, and
/// deserializeMaster fills each field, the ID included, from a header and data row.
/// </summary>
public class MasterProduct : AbstractData, IMasterData
{
    private Device.TYPE _deviceType;
    private uint _price;
    private uint _paidNum;
    private uint _bonusNum;
    /// <summary>
    /// Strings start empty so getters return "" rather than null for any column the callbacks never
    /// set.
    /// </summary>
    private string _productId = string.Empty;
    private string _productName = string.Empty;
    private string _paidName = string.Empty;
    private string _bonusName = string.Empty;
    private string _imageName = string.Empty;

    public MasterProduct(string productId)
    {
        Sys.assert(!string.IsNullOrEmpty(productId), "product id is invalid.");
        _productId = productId;
    }

    public Device.TYPE  deviceType      { get { return _deviceType; }}
    public string       productId       { get { return _productId; }}
    public string       imageName       { get { return _imageName; }}
    public string       productName     { get { return _productName; }}
    public uint         price           { get { return _price; }}
    public string       paidName        { get { return _paidName; }}
    public uint         paidNum         { get { return _paidNum; }}
    public string       bonusName       { get { return _bonusName; }}
    public uint         bonusNum        { get { return _bonusNum; }}

    public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
    {
        Sys.assert(header != null, "header is null.");
        Sys.assert(data != null, "data is null.");

        // The parsed int is cast straight to Device.TYPE; C# does not check the cast, so an
        // undefined number is kept as it is.
        HeaderCSVObj.find(header, data, "deviceType", (string deviceType) => { this._deviceType = (Device.TYPE)int.Parse(deviceType); });
        // Replaces the constructor's ID with the CSV cell.
        HeaderCSVObj.find(header, data, "productId", (string productId) => { this._productId = productId; });
        HeaderCSVObj.find(header, data, "productName", (string productName) => { this._productName = productName; });
        // price, paidNum and bonusNum have no blank fallback; uint.Parse throws on empty, negative
        // or non-numeric text.
        HeaderCSVObj.find(header, data, "price", (string price) => { this._price = uint.Parse(price); });
        HeaderCSVObj.find(header, data, "paidName", (string paidName) => { this._paidName = paidName; });
        HeaderCSVObj.find(header, data, "paidNum", (string paidNum) => { this._paidNum = uint.Parse(paidNum); });
        HeaderCSVObj.find(header, data, "bonusName", (string bonusName) => { this._bonusName = bonusName; });
        HeaderCSVObj.find(header, data, "bonusNum", (string bonusNum) => { this._bonusNum = uint.Parse(bonusNum); });
        HeaderCSVObj.find(header, data, "imageName", (string imageName) => { this._imageName = imageName; });
    }
}
