/*
 * Pairs a user song with its track number for TRACK_DISPLAY items.
 */
namespace briraTix.Dalnodex.Models
{
	public class TrackSong : IDisplayData
	{
		public int TrackNumber;

		public UserSong Song;

		public DisplayObjectType GetDisplayType ()
		{
			return DisplayObjectType.TRACK_DISPLAY;
		}

	}
}
