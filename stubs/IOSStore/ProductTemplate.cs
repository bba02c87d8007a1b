// Stand-in for the iOS store plugin (StoreKit billing): ProductTemplate, a product the store lists.
public class ProductTemplate
{
    public string id = string.Empty;
    /// <summary>The price as the store writes it, e.g. "0.99".</summary>
    public string price = "0";
}
