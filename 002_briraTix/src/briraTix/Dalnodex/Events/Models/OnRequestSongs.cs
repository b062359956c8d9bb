/*
 * Carries a search type, Popular or RecentlyAdded; an unset field reads as Popular.
 */
namespace briraTix.Dalnodex.Events.Models {
	public class OnRequestSongs {
		public enum SearchType {
			Popular,
			RecentlyAdded
		}
		public SearchType SongSearchType;
	}
}
