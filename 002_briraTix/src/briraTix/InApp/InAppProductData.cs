using UnityEngine.Purchasing;

namespace briraTix.InApp
{
    /// <summary>
    /// A product to register with the store: its id, its ids in each platform's store and its type.
    /// </summary>
    public class InAppProductData
    {
        public string productID;
        public string googleProductID;
        public string appleProductID;
        public string macProductID;
        public ProductType productType;
    }
}
