/*
 * Wraps the user song carried by OnSendTabData.
 */
namespace briraTix.Dalnodex.Models.Dummie
{
	public class TabDisplayData
	{
		public UserSong UserSong { get; set; }
	}
}
