/*
 * Event carrying the start and end of a played loop.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnLoopPlayed
	{
		public int loopStart, loopEnd;
	}
}
