/*
 * Login-success event carrying the user's profile, social network and password.
 */
using briraTix.Login;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnUserLoginSuccess
	{
		public UserProfile UserData { get; set; }

        public SocialNetwork WhichNetwork;
        
		public string Password;
        
	}
}
