/*
 * Event naming the genre whose songs are wanted.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestGenreSongs
	{
		public string Genre;
	}
}
