/*
 * Connects the subscription catalog to the store connector. Initialize fetches subscriptions from
 * DataManager, converts the active non-points ones into store products and starts InAppConnector.
 * When the connector finishes, the stored list gets localized prices and descriptions and is
 * posted on the EventBus as OnInitializedSubscriptions. PurchaseSubscription buys through the
 * connector, then has DataManager validate the receipt before reporting back.
 */
using System.Collections.Generic;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Internal;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.DataAccess;
using UnityEngine;
using UnityEngine.Purchasing;
using briraTix.InApp;

namespace briraTix.Dalnodex.InApp
{
    public class InAppController : BaseController
    {
        List<SubscriptionProductInfo> subscriptionProductsList = new List<SubscriptionProductInfo> ();

        /// <summary>
        /// Does nothing when the connector is already initialized, so a repeat call neither
        /// refetches nor posts OnInitializedSubscriptions again. Completion is reported only
        /// through that event, not through this method.
        /// </summary>
        public void Initialize ()
        {
            if (!InAppConnector.Instance.IsInitialized ()) {
                DataManager.Instance.GetStoreSubscriptions ((List<SubscriptionProductInfo> listSubscriptions) => {
                    subscriptionProductsList = listSubscriptions;
                    // Removing the handler before adding it keeps exactly one attached even if
                    // this callback runs again, so the event is not posted twice.
                    InAppConnector.Instance.onFinishInitialization -= HandleInitializationFinished;
                    InAppConnector.Instance.onFinishInitialization += HandleInitializationFinished;
                    InAppConnector.Instance.Initialize (ConvertSubscriptionsToProducts (listSubscriptions));
                });
            }
        }

        public bool IsInitialized ()
        {
            return InAppConnector.Instance.IsInitialized ();
        }

        public void RestoreProducts (System.Action<bool> finishCallback)
        {
            InAppConnector.Instance.RestorePurchases (finishCallback);
        }

        /// <summary>
        /// Prices are filled before posting, so listeners receive the list already holding store
        /// prices and descriptions.
        /// </summary>
        void HandleInitializationFinished ()
        {
            FillSubscriptionProductsWithPrice ();

            EventBus.Instance.PostEvent<OnInitializedSubscriptions> (new OnInitializedSubscriptions () {
                listSubscriptionProducts = subscriptionProductsList
            });
        }

        /// <summary>
        /// Keeps active entries whose type is not "points", copies their four store IDs and marks
        /// each as a subscription. For example, an active plan, an inactive plan and an active
        /// points entry yield one product. It also replaces the stored catalog with its input.
        /// </summary>
        List<InAppProductData> ConvertSubscriptionsToProducts (List<SubscriptionProductInfo> subscriptions)
        {
            List<InAppProductData> products = new List<InAppProductData> ();

            subscriptionProductsList = subscriptions;
            if (subscriptions != null && subscriptions.Count > 0) {
                foreach (SubscriptionProductInfo p in subscriptions) {

                    if (p.type != "points" && p.active) {
                        products.Add (new InAppProductData () {
                            productID = p.productID,
                            googleProductID = p.googleID,
                            appleProductID = p.appleID,
                            macProductID = p.macID,
                            productType = ProductType.Subscription
                        });
                    }
                }
            }

            return products;
        }

        /// <summary>
        /// Uses the same filter as the conversion, so it looks up only products that were handed to
        /// the connector. A product the store lacks keeps its old price and description, and the
        /// miss is logged.
        /// </summary>
        void FillSubscriptionProductsWithPrice ()
        {
            foreach (SubscriptionProductInfo p in subscriptionProductsList) {
                if (p.type != "points" && p.active) {
                    Product prod = InAppConnector.Instance.GetProduct (p.productID);

                    if (prod != null) {
                        p.price = prod.metadata.localizedPriceString;
                        p.description = prod.metadata.localizedDescription;
                    } else {
                        Debug.Log ("Product is null in store: " + p.productID);
                    }
                }
            }
        }

        /// <summary>
        /// A store failure reports false, null and ERROR. After a purchase, the server's validation
        /// decides between true with PURCHASED and false with FRAUDULENT_PURCHASED, and both pass
        /// on the subscription the server returned.
        /// </summary>
        public void PurchaseSubscription (UserProfile userProfile, SubscriptionProductInfo subscriptionProductInfo, System.Action<bool, UserSubscription, SubscriptionPurchaseResponseType> finishCallbackWithReceipt)
        {

            InAppConnector.Instance.Purchase (subscriptionProductInfo.productID, (p_success, purchasedProduct, p_response) => {
                if (p_success) {
                    string enrolledSchool = "";


                    // Validation takes the catalog entry's id, not its store productID, together
                    // with the receipt of the purchased product.
                    DataManager.Instance.ValidateSubscription (userProfile, subscriptionProductInfo.id, enrolledSchool, purchasedProduct.receipt, (bool p_validated, UserSubscription p_subscription, string serverResponse) => {
                        if (p_validated) {
                            finishCallbackWithReceipt (true, p_subscription, SubscriptionPurchaseResponseType.PURCHASED);
                        } else {
                            finishCallbackWithReceipt (false, p_subscription, SubscriptionPurchaseResponseType.FRAUDULENT_PURCHASED);
                        }
                    });
                } else {
                    finishCallbackWithReceipt (false, null, SubscriptionPurchaseResponseType.ERROR);

                }
            });
        }
    }
}
