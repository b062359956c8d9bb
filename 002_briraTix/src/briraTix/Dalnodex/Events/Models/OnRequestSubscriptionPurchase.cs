/*
 * Holds the subscription product to buy and a callback that receives a success flag, the resulting
 * UserSubscription and a response type.
 */
using System;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
    public class OnRequestSubscriptionPurchase
    {
        public SubscriptionProductInfo subscriptionInfo;
        
        public Action<bool, UserSubscription, SubscriptionPurchaseResponseType> finishCallback;
    }
}
