/*
 * Event carrying the email, network and password for a login.
 */
using briraTix.Login;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestLogin
	{
		public string Email;
		public SocialNetwork WhichNetwork;
		public string Password;
	}
}
