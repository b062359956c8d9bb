/*
 * Holds a user's account data and subscriptions and decides access to premium songs. Time checks
 * use the local clock minus PlayerPreferencesManager.ServerOffset. HasAcessToPremiumSongs checks
 * the free period first and then falls back to GetLatestActiveSubscription. Equality and hashing
 * rest on Email alone, so profiles with the same email collapse in sets and dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace briraTix.Dalnodex.Models
{
	public class UserProfile
	{
		public string ProfileGuid { get; set; }

		public string UserName { get; set; }

		public string FirstName { get; set; }

		public string LastName { get; set; }

		public string Location { get; set; }

		public string Email { get; set; }

		public string PreferredLanguage { get; set; }

		public UserProvider UserProvider { get; set; }

		public string PhotoUrl { get; set; }

		public string Password { get; set; }

		public int activeFlag { get; set; }

		public int TestUserFlag { get; set; }

		public string CountryCode { get; set; }

		public bool ShouldUpdateVersion { get; set; }

		public bool EnrolledInPrivateClasses { get; set; }
		public List<UserSubscription> ListUserSubscription{ get; set; }


        public List<WeekStatusData> UserSongsStatisticsStatus { get; set; }

		public bool StatisticsUpdated { get; set; }

		/// <summary>
		/// Test users are always denied. Otherwise access is open while the free period from player
		/// preferences has not ended, and after that through the latest active "premium"
		/// subscription. Online, any such subscription is enough, even past its expiry. Offline,
		/// access lasts until 14 whole days after expiry: expired 10 days ago gives true, 20 days
		/// ago gives false, and not yet expired gives true.
		/// </summary>
		public bool HasAcessToPremiumSongs(bool isConnected)
		{


			if (TestUserFlag == 1) {
				return false;
			}

            long totalTicksForSubscriptionDate2 = PlayerPreferencesManager.GetSubscriptionFreeEndDate().Ticks;
            long totalTicksCorrectedOffset = (System.DateTime.Now.Subtract(PlayerPreferencesManager.ServerOffset)).Ticks;

            if (totalTicksForSubscriptionDate2 >= totalTicksCorrectedOffset)
            {
                return true;
            }

            UserSubscription userSubscriptionPurchase = GetLatestActiveSubscription("premium");

            DateTime d = DateTime.Now;



            DateTime currentTimeCorrectedWithOffset = d.Subtract(PlayerPreferencesManager.ServerOffset);



            if (userSubscriptionPurchase != null)
            {
                if (isConnected)
                {
                    return true;
                }
                else
                {
                    TimeSpan timeSpan = new TimeSpan(currentTimeCorrectedWithOffset.Ticks - userSubscriptionPurchase.expiration_date.Ticks);
                    return timeSpan.Days < 14;
                }

            }

            return false;
		}

		/// <summary>
		/// Among status-1 subscriptions already in effect whose reference matches ignoring case and
		/// surrounding spaces, picks the one that expires last. Expired ones are not excluded.
		/// Returns null for test users and for a null or empty list.
		/// </summary>
		public UserSubscription GetLatestActiveSubscription(string referenceType)
		{
			if (TestUserFlag == 1) {
				return null;
			}

			if(ListUserSubscription!= null &&  ListUserSubscription.Count>0)
			{

				DateTime currentTime = System.DateTime.Now.Subtract (PlayerPreferencesManager.ServerOffset);

				return ListUserSubscription.Where (s=>currentTime.Ticks >= s.effective_date.Ticks && s.status == 1 && s.reference.Trim().ToLower() == referenceType.Trim().ToLower()).ToList().OrderByDescending (s=>s.expiration_date.Ticks).ToList ().FirstOrDefault ();
			}

			return null;
		}

		public bool WonSubscriptionViaRewards()
		{
			if(ListUserSubscription!= null &&  ListUserSubscription.Count>0)
			{
				// Matches the store name exactly and case-sensitively.
				return ListUserSubscription.Where (s=>s.store=="points").ToList ().Count>0;
			}

			return false;
		}

		public bool FraudFlag { get; set; }

		/// <summary>
		/// Two profiles are equal only when they have the same concrete type and the same Email,
		/// compared case-sensitively. Two profiles with null Email are equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null || GetType () != obj.GetType ())
				return false;

			UserProfile data = (UserProfile)obj;

			return (this.Email == data.Email);
		}

		public override int GetHashCode()
		{
			return new { this.Email }.GetHashCode();
		}

		public string NewestVersion;
		public string LastNewestVersion;

		public override string ToString ()
		{
			return "UserName <" + UserName + ">\n"
					+ "FirstName <" + FirstName + "> LastName <" + LastName + ">\n"
					+ "Email <" + Email + ">" +
				"\nProfileGuid <" + ProfileGuid + ">" +
				"\nTestUser <" + TestUserFlag + ">" +
			"\nActive: <"+this.activeFlag+">";
		}
	}
}
