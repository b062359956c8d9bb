/*
 * Event carrying the email address for a password reset.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestResetEmailPassword
	{
		public string EmailAddress;
	}
}
