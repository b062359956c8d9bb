/*
 * Offers subscription products as pooled buttons and runs a purchase through the event bus. Setup
 * subscribes the panel so HandleEvent receives OnInitializedSubscriptions, which builds one button
 * for each priced product. The static Show fetches the panel from GuiManager, stores the caller's
 * result callback and activates the panel. A button click calls PurchaseSubscription, which shows
 * a blocker and posts a purchase request; its finish callback hides the blocker, reports the
 * result, closes the panel and shows a result message. Cancel reports failure and closes.
 */
using System;
using System.Linq;
using briraTix.Dalnodex.Environment;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using JetBrains.Annotations;

namespace briraTix.Dalnodex.Ui
{
    public class SubscriptionPurchasePanel : BasePanel, IEventListener<OnInitializedSubscriptions>
    {
        #region PrivateMembers
        [UnityEngine.SerializeField]
        private UnityEngine.Transform subscriptionsParent;

        /// <summary>
        /// Receives (true, subscription) after a successful purchase and (false, null) on failure
        /// or Cancel; it may be null, so every use is guarded.
        /// </summary>
        private System.Action<bool, UserSubscription> onClosedPopUpWithSubscription;
        #endregion


        #region PublicMethods
        /// <summary>
        /// Does nothing if GuiManager returns no panel for PurchaseSubscription; each call replaces
        /// the callback stored by the previous one.
        /// </summary>
        public static void Show(System.Action<bool, UserSubscription> callback = null)
        {
            var panel = MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<SubscriptionPurchasePanel>(briraTix.Dalnodex.Enum.PanelType.PurchaseSubscription);
            if (panel != null)
            {
                panel.Setup(callback);
                MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(true, briraTix.Dalnodex.Enum.PanelType.PurchaseSubscription);
            }
        }

        /// <summary>
        /// Subscribes this panel to the event bus, so OnInitializedSubscriptions messages are
        /// delivered to HandleEvent.
        /// </summary>
        public override void Setup()
        {
            EventBus.Instance.Subscribe(this);
        }

        private void Setup(System.Action<bool, UserSubscription> callback = null)
        {
            onClosedPopUpWithSubscription = callback;
        }

        public void PurchaseSubscription(SubscriptionProductInfo subscription)
        {
            // The blocker stays up until the finish callback of the purchase request runs, and
            // that callback hides it on both outcomes.
            MonoBehaviourSingleton<Blocker>.Instance.Show("Loading");
            EventBus.Instance.PostEvent(new OnRequestSubscriptionPurchase()
            {
                subscriptionInfo = subscription,
                finishCallback = (bool sucess, UserSubscription userSubscription, SubscriptionPurchaseResponseType responseType) =>
                {
                    MonoBehaviourSingleton<Blocker>.Instance.Hide();
                    if (sucess)
                    {
                        if (onClosedPopUpWithSubscription != null)
                        {
                            // The caller is told of the outcome before Close runs.
                            onClosedPopUpWithSubscription.Invoke(true, userSubscription);
                        }
                        this.Close();
                        ModalPanel.Show("Subscribed", "You have now access to all premium songs. Enjoy!", null);
                    }
                    else
                    {
                        if (onClosedPopUpWithSubscription != null)
                        {
                            onClosedPopUpWithSubscription.Invoke(false, null);
                        }
                        this.Close();
                        ModalPanel.Show("Failed", "Purchase failed, please try again", null);
                    }
                }
            });
        }
        [UsedImplicitly]
        public void Cancel()
        {
            if (onClosedPopUpWithSubscription != null)
            {
                onClosedPopUpWithSubscription.Invoke(false, null);
            }
            this.Close();
        }

        [UsedImplicitly]
        public void ClickMoreIfo()
        {
            Application.OpenURL(DataTransferURL.SubscriptionFaqSite);
        }

        /// <summary>
        /// Sorts by period in ascending order and writes the sorted list back onto the message
        /// object itself. Products whose price string is null or empty get no button.
        /// </summary>
        public void HandleEvent(OnInitializedSubscriptions message)
        {
            message.listSubscriptionProducts = message.listSubscriptionProducts.OrderBy(s => s.period).ToList();

            foreach (var subscriptionProduct in message.listSubscriptionProducts)
            {
                if (!string.IsNullOrEmpty(subscriptionProduct.price))
                {
                    var subscriptionButton = PoolManager.instance.Spawn(PoolManager.PoolType.SUBSCRIPTION_PURCHASE_BUTTON);
                    subscriptionButton.gameObject.SetActive(true);
                    subscriptionButton.transform.SetParent(subscriptionsParent, false);
                    subscriptionButton.GetComponent<RectTransform>().localScale = Vector3.one;
                    subscriptionButton.GetComponent<RectTransform>().localPosition = Vector3.zero;

                    var configButtonEntry = subscriptionButton.GetComponent<SubscriptionPurchaseButton>();
                    configButtonEntry.Setup(subscriptionProduct);
                    // Routes clicks on this button to PurchaseSubscription.
                    configButtonEntry.onClicked = PurchaseSubscription;
                }
            }
        }
        #endregion
    }
}
