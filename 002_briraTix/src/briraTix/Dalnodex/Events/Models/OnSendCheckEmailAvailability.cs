/*
 * Event carrying one email string to check.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendCheckEmailAvailability
	{
		public string EmailToCheck;
	}
}
