/*
 * Fills the profile's subscription panel. For users whose TestUserFlag is 0, an unexpired locally
 * stored free-period end date shows the premium text with that date, and the purchase button is
 * hidden. Otherwise, and for every flagged user, the latest active "Premium" subscription decides
 * the panel through the second overload, where null means regular user. PurchaseSubscription opens
 * the purchase panel and redraws only when a purchase succeeded.
 */
using JetBrains.Annotations;
using System;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionProfileView : MonoBehaviour
{
	[SerializeField]
	private Text tittleText = default;

	[SerializeField]
	private Text descriptionText = default;

	[SerializeField]
	private Button premiumButton = default;

	public void UpdateSubscriptionStatus(UserProfile userProfile)
	{
        if (userProfile.TestUserFlag == 0)
        {
            DateTime endDate = PlayerPreferencesManager.GetSubscriptionFreeEndDate();

            // The end date is compared with the current time shifted back by the server offset,
            // and it still counts as active when the two are exactly equal.
            if (endDate.Ticks >= DateTime.Now.Subtract(PlayerPreferencesManager.ServerOffset).Ticks)
            {
                tittleText.text = "Premium User";
                // The expiry date is shown in the "MMMM dd, yyyy" pattern, that is, full month
                // name, two-digit day and four-digit year.
                descriptionText.text = "Enjoy access to all Premium content not available to regular users of dalnodex. Expires " + PlayerPreferencesManager.GetSubscriptionFreeEndDate().ToString("MMMM dd, yyyy");
                premiumButton.gameObject.SetActive(false);
            }
            else
            {
                UpdateSubscriptionStatus(userProfile.GetLatestActiveSubscription("Premium"));
            }
        }
        else
        {
            UpdateSubscriptionStatus(userProfile.GetLatestActiveSubscription("Premium"));
        }
	}

	public void UpdateSubscriptionStatus(UserSubscription subscription)
	{
		tittleText.text = subscription != null ? "Premium Subscriber" : "Regular User";
		descriptionText.text = subscription != null ? "Thank you for being a premium subscriber! Your support makes production of special content possible!"
								: "Thank you for using Dalnodex! By becoming a premium user you can access specially curated songs, albums and lesson plans!\nTry it FREE for a month!";
		// The purchase button is offered only while there is no subscription.
		premiumButton.gameObject.SetActive(subscription == null);
	}

	[UsedImplicitly]
	public void PurchaseSubscription()
	{
		SubscriptionPurchasePanel.Show((bool purchasedSubscription, UserSubscription subscription) =>
		{
			if (purchasedSubscription)
			{
				UpdateSubscriptionStatus(subscription);
			}
		});
	}
}
