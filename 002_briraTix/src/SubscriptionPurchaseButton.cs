/*
 * Labels one purchasable subscription as its name and price joined by " - ", and hands the stored
 * product to onClicked when pressed. Setup has to run before the click, and onClicked must be
 * assigned, because it is invoked without a null check.
 */
using JetBrains.Annotations;
using System;
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionPurchaseButton : MonoBehaviour
{
	public Action<SubscriptionProductInfo> onClicked;
	[SerializeField]
	private Text subscriptionText = default;

	private SubscriptionProductInfo subscriptionProduct = default;

	public void Setup(SubscriptionProductInfo subscription)
	{
		this.subscriptionProduct = subscription;
		subscriptionText.text = subscriptionProduct.name + " - " + subscriptionProduct.price;
	}

	[UsedImplicitly]
	public void OnClicked()
	{
		onClicked(subscriptionProduct);
	}
}
