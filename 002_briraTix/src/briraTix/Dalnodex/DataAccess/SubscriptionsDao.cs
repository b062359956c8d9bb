/*
 * Stores the subscriptions the server reports for each user, keyed by user profile GUID. An update
 * first deletes all rows of every user named in the list, then inserts the new entries. Dates are
 * written as text with DateText and parsed back with SafeDateTimeParse.
 */
using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.DataAccess
{
    /// <summary>
    /// The users' subscriptions as the server last reported them, for the offline premium check.
    /// </summary>
    public class SubscriptionsDao : BaseDAO
    {
        /// <summary>
        /// Replaces the saved subscriptions of each user the list names; an empty list names none.
        /// </summary>
        public void UpdateUserSubscriptions(List<UserSubscription> subscriptions)
        {
            // Returning early keeps every stored row when the list is empty.
            if (subscriptions.Count == 0)
            {
                return;
            }
            PerformNonQueryTransaction(() =>
            {
                // Distinct adds one delete per user; for example, three entries for one user give
                // one delete and three inserts. Users absent from the list keep their rows.
                foreach (string user in subscriptions.Select(s => s.userProfileGUID).Distinct())
                {
                    AddStatement("DELETE FROM user_subscription WHERE user_profile_guid = @0", user);
                }
                foreach (UserSubscription s in subscriptions)
                {
                    // The inserts come after all the deletes, so none of the new rows is removed
                    // by them.
                    AddStatement("INSERT INTO user_subscription (user_profile_guid, id_subscription, store, reference, status, effective_date, expiration_date) VALUES (@0, @1, @2, @3, @4, @5, @6)",
                        s.userProfileGUID, s.id_subscription, s.store, s.reference, s.status, DateText(s.effective_date), DateText(s.expiration_date));
                }
            });
        }

        /// <summary>
        /// Returns every row saved for the profile's GUID in no set order, or an empty list when
        /// there are none.
        /// </summary>
        public List<UserSubscription> GetUserSubscriptions(UserProfile profile)
        {
            var subscriptions = new List<UserSubscription>();
            ReadData("SELECT * FROM user_subscription WHERE user_profile_guid = @0", () =>
            {
                while (dbReader.Read())
                {
                    subscriptions.Add(new UserSubscription
                    {
                        userProfileGUID = Text("user_profile_guid"),
                        id_subscription = Number("id_subscription"),
                        store = Text("store"),
                        reference = Text("reference"),
                        status = Number("status"),
                        effective_date = SafeDateTimeParse(Text("effective_date")),
                        expiration_date = SafeDateTimeParse(Text("expiration_date"))
                    });
                }
            }, null, profile.ProfileGuid);
            return subscriptions;
        }
    }
}
