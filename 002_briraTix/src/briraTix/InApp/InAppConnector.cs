using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace briraTix.InApp
{
    /// <summary>
    /// Talks to the platform store through Unity IAP: registers the products, buys one at a time and
    /// restores earlier purchases.
    /// </summary>
    public class InAppConnector : IStoreListener
    {
        private static InAppConnector instance;
        public static InAppConnector Instance { get { return instance ?? (instance = new InAppConnector ()); } }

        IStoreController storeController;
        IExtensionProvider storeExtensions;
        Action<bool, Product, string> purchaseCallback;

        /// <summary>
        /// Raised once the store has taken the products; not raised when it fails to initialize.
        /// </summary>
        public event Action onFinishInitialization;

        public bool IsInitialized ()
        {
            return storeController != null;
        }

        public void Initialize (List<InAppProductData> products)
        {
            var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
            foreach (InAppProductData p in products) {
                builder.AddProduct (p.productID, p.productType);
            }
            UnityPurchasing.Initialize (this, builder);
        }

        /// <summary>
        /// Null for a product the store does not offer for sale, so the caller keeps its own price.
        /// </summary>
        public Product GetProduct (string productID)
        {
            Product product = storeController?.products.WithID (productID);
            return product != null && product.availableToPurchase ? product : null;
        }

        /// <summary>
        /// Calls back with true, the product and its receipt once the store has been paid, or with
        /// false and the reason.
        /// </summary>
        public void Purchase (string productID, Action<bool, Product, string> finishCallback)
        {
            purchaseCallback = finishCallback;
            storeController.InitiatePurchase (productID);
        }

        public void RestorePurchases (Action<bool> finishCallback)
        {
            if (!IsInitialized ()) {
                finishCallback (false);
                return;
            }
            storeExtensions.GetExtension<IAppleExtensions> ().RestoreTransactions (finishCallback);
        }

        public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
            storeExtensions = extensions;
            onFinishInitialization?.Invoke ();
        }

        public void OnInitializeFailed (InitializationFailureReason error)
        {
            Debug.Log ("In-app purchasing failed to initialize: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs purchaseEvent)
        {
            FinishPurchase (true, purchaseEvent.purchasedProduct, purchaseEvent.purchasedProduct.receipt);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason)
        {
            FinishPurchase (false, product, failureReason.ToString ());
        }

        void FinishPurchase (bool success, Product product, string response)
        {
            var callback = purchaseCallback;
            purchaseCallback = null;
            callback?.Invoke (success, product, response);
        }
    }
}
