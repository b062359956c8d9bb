/*
 * Two event classes with no data; the type alone is the message.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class RegisterForNotification
	{
	}

	public class OnKaroakeShare
	{
	}
}
