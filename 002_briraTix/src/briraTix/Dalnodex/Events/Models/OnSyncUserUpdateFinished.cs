/*
 * Event carrying the user profile for a finished sync update.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnSyncUserUpdateFinished
	{
		public UserProfile UserProfile;
	}
}
