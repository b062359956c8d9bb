/*
 * Event pairing a user profile with an email to check.
 */
using briraTix.Dalnodex.Models;
namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendNewUserNameQuality
	{
		public UserProfile UserProfile;
		public string EmailToCheck;
	}
}
