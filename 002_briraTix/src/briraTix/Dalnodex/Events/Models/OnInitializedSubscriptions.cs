/*
 * Holds a list of subscription product infos, which starts as an empty list rather than null.
 */
using System.Collections.Generic;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
    public class OnInitializedSubscriptions
    {
        public List<SubscriptionProductInfo> listSubscriptionProducts = new List<SubscriptionProductInfo>();
    }
}
