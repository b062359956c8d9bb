/*
 * Event with no payload and an explicit empty constructor.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnUserLoggedWithUpdatedVersion
	{
		public OnUserLoggedWithUpdatedVersion ()
		{
		}
	}
}
