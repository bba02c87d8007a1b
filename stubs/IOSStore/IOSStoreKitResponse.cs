// Stand-in for the iOS store plugin (StoreKit billing): IOSStoreKitResponse, the store's answer
// to a purchase or restore.
public class IOSStoreKitResponse
{
    public string productIdentifier = string.Empty;
    /// <summary>The purchase receipt; null when nothing was bought (always, in this build).</summary>
    public string receipt;
    /// <summary>Why the transaction failed; empty when it did not.</summary>
    public string error = string.Empty;
}
