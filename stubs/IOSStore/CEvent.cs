// Stand-in for the iOS store plugin (StoreKit billing): CEvent, what a store event listener that
// takes an argument is given.
public class CEvent
{
    /// <summary>The event's name (one of the IOSInAppPurchaseManager event constants).</summary>
    public string name;
    /// <summary>The event's payload: an IOSStoreKitResponse for the store's transaction events.</summary>
    public object data;

    public CEvent(string _name, object _data)
    {
        name = _name;
        data = _data;
    }
}
