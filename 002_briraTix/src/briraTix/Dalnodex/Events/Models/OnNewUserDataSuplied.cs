/*
 * Event carrying a new user's email, password, names and social network.
 */
using briraTix.Login;
namespace briraTix.Dalnodex.Events.Models
{
	public class OnNewUserDataSuplied
	{
		public string Email;
		public string Password;

		public string FirstName;

		public string LastName;

		public SocialNetwork WhichSocialNetwork;
	}
}
