/*
 * Builds the shop deposit-update request. The caller sets the bridge transaction id, product id,
 * purchase and signature through write-only properties, and createRequest adds them to the base
 * request along with the stored native session id. Purchase and signature are sent Base64-encoded;
 * receipt and transactionId accept values but store nothing.
 */
using System;
using System.Text;

public class NetworkApiShopDepositUpdate : AbstractNetworkGameApi
{
    private uint _bridgeTransId;
    private string _productId;
    private string _purchase;
    private string _signature;

    public NetworkApiShopDepositUpdate() : base()
    {
    }

    public override string connectPath
    {
        get {
            return "app/api/shop/deposit_update_android";
        }
    }

    public uint bridgeTransId
    {
        set
        {
            _bridgeTransId = value;
        }
    }

    public string productId
    {
        set
        {
            _productId = value;
        }
    }

    public string purchase
    {
        set
        {
            _purchase = value;
        }
    }

    public string signature
    {
        set
        {
            _signature = value;
        }
    }

    public string receipt // dummy
    {
        set {}
    }

    public string transactionId // dummy
    {
        set {}
    }

    protected override NetworkRequest createRequest()
    {
        NetworkRequest request = base.createRequest();
        
        DataManager dataManager = SingletonBase<DataManager>.getInstance();
        Auth authData = dataManager.auth.get();
        // A session id must already be stored in DataManager's auth data before this request is
        // built.
        Sys.assert(authData.nativeSessionId != null, "nativeSessionId is null.");
        request.setUrlParam<string>("native_session_id", authData.nativeSessionId);
        request.setUrlParam<uint>("bridge_trans_id", _bridgeTransId);
        request.setUrlParam<string>("product_id", _productId);
        // UTF-8 followed by Base64 turns arbitrary text into a parameter value made only of Base64
        // characters. Both purchase and signature must be set first, because Encoding.GetBytes
        // throws on null.
        string p = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(_purchase));
        string s = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(_signature));
        request.setUrlParam<string>("purchase", p);
        request.setUrlParam<string>("signature", s);
        return request;
    }
}
