/*
 * Carries no fields; the explicit constructor is empty.
 */
namespace briraTix.Dalnodex.Events.Models {
	public class OnRequestLibraryAlbums {
		public OnRequestLibraryAlbums() { }
	}
}
