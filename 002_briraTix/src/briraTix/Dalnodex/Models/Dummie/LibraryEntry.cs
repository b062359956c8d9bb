/*
 * Pairs a display name with the id of a tab.
 */
namespace briraTix.Dalnodex.Models.Dummie
{
	public class LibraryEntry
	{
		public string DisplayName { get; set; }

		public string TabId { get; set; }
	}
}
