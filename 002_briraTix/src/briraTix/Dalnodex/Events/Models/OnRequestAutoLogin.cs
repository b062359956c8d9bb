/*
 * Event carrying the network, email and password for a login.
 */
using briraTix.Login;
namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestAutoLogin
	{
		public SocialNetwork WhichNetwork;
		public string Email;
		public string Password;

	}
}
