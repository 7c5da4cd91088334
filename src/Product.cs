/// <summary>
/// Pairs a MasterProduct row with a BillingProduct; the constructor stores both as given without
/// checks, and the properties return them unchanged.
/// </summary>
public class Product
{
    private MasterProduct _masterProduct;
    private BillingProduct _billingProduct;

    public Product(MasterProduct masterProduct, BillingProduct billingProduct)
    {
        _masterProduct = masterProduct;
        _billingProduct = billingProduct;
    }

    public MasterProduct  masterProduct  { get { return _masterProduct; }}
    public BillingProduct  billingProduct  { get { return _billingProduct; }}
}
