namespace briraTix.Dalnodex.Models
{
    /// <summary>
    /// Outcome of a subscription purchase.
    /// </summary>
    public enum SubscriptionPurchaseResponseType
    {
        PURCHASED,
        FRAUDULENT_PURCHASED,
        ERROR,
        IN_APP_NOT_INITIALIZED
    }
}
