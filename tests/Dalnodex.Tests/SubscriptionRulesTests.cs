/*
 * Checks premium access and the profile's subscription view, using dates relative to DateTime.Now
 * and the free-period end date kept in PlayerPrefs. The constructor and Dispose both call
 * Runtime.Reset and PlayerPrefs.DeleteAll, so an end date saved in one test is cleared before the
 * next. The helpers build subscriptions, profiles with a test-user flag, and a free period that
 * ends some days from now. The view test fills SubscriptionProfileView's private fields by
 * reflection before it calls UpdateSubscriptionStatus.
 */
using System;
using System.Linq;
using System.Reflection;
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dalnodex.Tests
{
    /// <summary>
    /// Who gets the premium songs, and what the profile says of it: never a test user; anyone while the free
    /// period runs; else a user with an active premium subscription, offline only until 14 days after it expired.
    /// </summary>
    [Collection("app")]
    public sealed class SubscriptionRulesTests : IDisposable
    {
        public SubscriptionRulesTests()
        {
            Runtime.Reset();
            PlayerPrefs.DeleteAll();
        }

        public void Dispose()
        {
            Runtime.Reset();
            PlayerPrefs.DeleteAll();
        }

        /// <summary>
        /// A subscription with that status, effective and expiring that many days from now.
        /// </summary>
        private static UserSubscription Subscription(int status, int effective, int expires, string reference = "premium")
        {
            // Day offsets are relative to now, so -30 means a month ago and the cases keep their
            // meaning whenever the tests run.
            return new UserSubscription { status = status, reference = reference, effective_date = DateTime.Now.AddDays(effective), expiration_date = DateTime.Now.AddDays(expires) };
        }

        private static UserProfile User(int testUser, params UserSubscription[] subscriptions)
        {
            return new UserProfile { TestUserFlag = testUser, ListUserSubscription = subscriptions.ToList() };
        }

        private static void FreePeriodEnds(int days)
        {
            // A positive count keeps the free period open; a negative count means it has already
            // ended.
            PlayerPreferencesManager.SaveSubscriptionFreeEndDate(DateTime.Now.AddDays(days));
        }

        [Fact]
        public void LatestActiveSubscriptionIsTheEffectiveOneOfThatReferenceExpiringLast()
        {
            // " Premium " has spaces and a capital letter, yet it is expected to match "premium".
            // Of the other four, one expires at 30 instead of 60, one has status 0, one starts
            // tomorrow and one has reference "lessons", so only latest qualifies.
            UserSubscription latest = Subscription(1, -30, 60, " Premium ");
            UserProfile user = User(0, Subscription(1, -30, 30), latest, Subscription(0, -30, 90), Subscription(1, 1, 90), Subscription(1, -30, 90, "lessons"));

            Assert.Same(latest, user.GetLatestActiveSubscription("premium"));
            // With the test-user flag set, the same subscription yields null.
            Assert.Null(User(1, latest).GetLatestActiveSubscription("premium"));
        }

        [Fact]
        public void FreePeriodOpensPremiumSongsToAllButTestUsers()
        {
            FreePeriodEnds(1);
            Assert.True(User(0).HasAcessToPremiumSongs(false));
            // A test user with an active subscription is refused even while the free period runs.
            Assert.False(User(1, Subscription(1, -10, 20)).HasAcessToPremiumSongs(true));

            FreePeriodEnds(-1);
            // With the free period over and no subscription, access is refused.
            Assert.False(User(0).HasAcessToPremiumSongs(true));
        }

        [Fact]
        public void SubscriptionOpensPremiumSongsOfflineUntilTwoWeeksAfterItExpired()
        {
            Assert.True(User(0, Subscription(1, -10, 20)).HasAcessToPremiumSongs(true));
            // A subscription that expired 13 days ago still opens premium songs when false is
            // passed, and one that expired 15 days ago does not. The two cases bracket the 14-day
            // limit.
            Assert.True(User(0, Subscription(1, -60, -13)).HasAcessToPremiumSongs(false));
            Assert.False(User(0, Subscription(1, -60, -15)).HasAcessToPremiumSongs(false));
        }

        [Fact]
        public void ProfileShowsPremiumUserInTheFreePeriodSubscriberWithASubscriptionElseRegularUser()
        {
            var view = new GameObject("Subscription").AddComponent<SubscriptionProfileView>();
            Text title = new GameObject("Title").AddComponent<Text>();
            Button premium = new GameObject("Go Premium").AddComponent<Button>();
            // These fields are private, so they are set by reflection. The strings must match the
            // field names exactly as spelled, including "tittleText".
            foreach ((string field, object value) in new (string, object)[] { ("tittleText", title), ("descriptionText", new GameObject("Description").AddComponent<Text>()), ("premiumButton", premium) })
            {
                typeof(SubscriptionProfileView).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(view, value);
            }

            FreePeriodEnds(1);
            view.UpdateSubscriptionStatus(User(0));
            // In the free period, a regular user without a subscription is shown as "Premium User"
            // and the Go Premium button is hidden.
            Assert.Equal(("Premium User", false), (title.text, premium.gameObject.activeSelf));
            view.UpdateSubscriptionStatus(User(1, Subscription(1, -10, 20)));
            // A test user is shown as "Regular User" with the button visible, even with an active
            // subscription during the free period.
            Assert.Equal(("Regular User", true), (title.text, premium.gameObject.activeSelf));

            FreePeriodEnds(-1);
            view.UpdateSubscriptionStatus(User(0, Subscription(1, -10, 20)));
            // With the free period over, an active subscription shows "Premium Subscriber" and
            // hides the button.
            Assert.Equal(("Premium Subscriber", false), (title.text, premium.gameObject.activeSelf));
        }
    }
}
