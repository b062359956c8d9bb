/*
 * Event carrying a TabDisplayData that wraps a user song.
 */
using briraTix.Dalnodex.Models.Dummie;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendTabData
	{

		public TabDisplayData TabData;
	}
}
