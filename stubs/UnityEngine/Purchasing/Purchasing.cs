// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service that can't be had here. The store takes
// the products it is initialized with, but none is for sale: each is unavailable, with no price of its own,
// a purchase fails as unpaid (PaymentDeclined) and a restore restores nothing. Only a test's own calls change
// that: StandInStore.Offer puts a product on sale at a price (its purchase still fails as unpaid), and
// StandInStore.Pay makes it paid; then its purchase and restore deliver it with the test's receipt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Prices and receipts sit in static dictionaries keyed by product id. They hold for every
    /// store and product with that id, and for later initializations, until the process ends, and
    /// Product reads them again on each access. Initialize builds one StandInStore that serves as
    /// controller, extension provider and Apple extensions. Every listener call runs synchronously
    /// inside the call that causes it. The result ProcessPurchase returns is not looked at, so
    /// Pending and Complete are treated alike.
    /// </summary>
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }

        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; } = string.Empty;

        public string localizedDescription { get; internal set; } = string.Empty;
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }

        public ProductMetadata metadata
        {
            get { return new ProductMetadata { localizedPriceString = StandInStore.Price(this.definition.id) ?? string.Empty }; }
        }

        public bool availableToPurchase
        {
            get { return this.hasReceipt || StandInStore.Price(this.definition.id) != null; }
        }

        public bool hasReceipt
        {
            get { return this.receipt != null; }
        }

        public string receipt
        {
            get { return StandInStore.Receipt(this.definition.id); }
        }
    }

    public class ProductCollection
    {
        internal ProductCollection(IEnumerable<Product> products)
        {
            this.all = products.ToArray();
        }

        public Product[] all { get; }

        public Product WithID(string id)
        {
            return this.all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            this.products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);

        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);

        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            var store = new StandInStore(listener, new ProductCollection(builder.products.Select(d => new Product(d))));
            // Unity IAP reports initialization later, once the store answers; here OnInitialized
            // runs before Initialize returns.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The store of this machine: it takes no payment, so a product is paid only when a test says so.
    /// </summary>
    public sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private static readonly Dictionary<string, string> paid = new Dictionary<string, string>();

        private static readonly Dictionary<string, string> prices = new Dictionary<string, string>();

        private readonly IStoreListener listener;

        internal StandInStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        /// <summary>
        /// For tests only: marks the product as paid, with the receipt the store then hands over.
        /// </summary>
        public static void Pay(string productId, string receipt)
        {
            paid[productId] = receipt;
        }

        /// <summary>
        /// For tests only: puts the product on sale at the price, unpaid.
        /// </summary>
        public static void Offer(string productId, string price)
        {
            prices[productId] = price;
        }

        internal static string Price(string productId)
        {
            return prices.TryGetValue(productId, out string price) ? price : null;
        }

        internal static string Receipt(string productId)
        {
            return paid.TryGetValue(productId, out string receipt) ? receipt : null;
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null || !product.hasReceipt)
            {
                this.listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
                return;
            }

            this.listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public void InitiatePurchase(string productId)
        {
            this.InitiatePurchase(this.products.WithID(productId));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(IStoreExtension)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (Product product in this.products.all.Where(p => p.hasReceipt))
            {
                this.listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            callback(true);
        }
    }
}
