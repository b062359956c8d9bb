/*
 * Event carrying the current and the new password.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestChangeEmailPassword
	{
		public string CurrentPassword;
		public string NewPassword;
	}
}
