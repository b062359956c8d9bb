/*
 * Stores one row per signed-in profile so it can be opened without a server. Reads and writes
 * share the Columns list. The save uses INSERT OR REPLACE, so a profile that clashes with an
 * existing row on a unique key overwrites that row.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.DataAccess
{
    /// <summary>
    /// The profiles that signed in on this device, one per e-mail (in any case), for offline login.
    /// </summary>
    public class UserProfileDao : BaseDAO
    {
        private const string Columns = "email, profile_guid, user_name, first_name, last_name, location, photo_url, preferred_language, active_flag, test_user_flag, enrolled_private_classes";

        public int UserProfilesCountOnDevice()
        {
            int count = 0;
            // The count covers every profile on the device, not only one user.
            ReadData("SELECT COUNT(*) AS profiles FROM user_profile", () =>
            {
                dbReader.Read();
                count = Number("profiles");
            });
            return count;
        }

        /// <summary>
        /// The profile saved under this e-mail, without its subscriptions; null when there is none.
        /// </summary>
        public UserProfile OpenProfileByEmail(string email)
        {
            UserProfile profile = null;
            // The lookup is by e-mail; if more than one row matched, only the first row read
            // becomes the profile.
            ReadData("SELECT " + Columns + " FROM user_profile WHERE email = @0", () =>
            {
                if (dbReader.Read())
                {
                    profile = new UserProfile
                    {
                        Email = Text("email"),
                        ProfileGuid = Text("profile_guid"),
                        UserName = Text("user_name"),
                        FirstName = Text("first_name"),
                        LastName = Text("last_name"),
                        Location = Text("location"),
                        PhotoUrl = Text("photo_url"),
                        PreferredLanguage = Text("preferred_language"),
                        activeFlag = Number("active_flag"),
                        TestUserFlag = Number("test_user_flag"),
                        EnrolledInPrivateClasses = Flag("enrolled_private_classes")
                    };
                }
            }, null, email);
            return profile;
        }

        /// <summary>
        /// The check is by e-mail only, so a profile with a different GUID but the same e-mail
        /// still counts as existing.
        /// </summary>
        public bool DoesUserExistonLocal(UserProfile profile)
        {
            return OpenProfileByEmail(profile.Email) != null;
        }

        /// <summary>
        /// Inserts the profile, or overwrites the one saved under its e-mail.
        /// </summary>
        public void SaveProfile(UserProfile profile)
        {
            // SQLite's INSERT OR REPLACE removes the conflicting row before inserting, and all
            // eleven columns are supplied, so no old value survives.
            PerformNonQueryTransaction(() => AddStatement("INSERT OR REPLACE INTO user_profile (" + Columns + ") VALUES (@0, @1, @2, @3, @4, @5, @6, @7, @8, @9, @10)",
                profile.Email, profile.ProfileGuid, profile.UserName, profile.FirstName, profile.LastName, profile.Location,
                profile.PhotoUrl, profile.PreferredLanguage, profile.activeFlag, profile.TestUserFlag, profile.EnrolledInPrivateClasses));
        }

        /// <summary>
        /// Same as SaveProfile.
        /// </summary>
        public void UpdateUserProfileLocal(UserProfile profile)
        {
            SaveProfile(profile);
        }
    }
}
