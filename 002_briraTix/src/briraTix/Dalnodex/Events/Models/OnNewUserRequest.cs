/*
 * Event pairing a user profile with its social network.
 */
using briraTix.Login;
using briraTix.Dalnodex.Models;
namespace briraTix.Dalnodex.Events.Models
{
	public class OnNewUserRequest
	{
		public SocialNetwork WhichSocialNetwork;
		public UserProfile UserProfile;

	}
}
