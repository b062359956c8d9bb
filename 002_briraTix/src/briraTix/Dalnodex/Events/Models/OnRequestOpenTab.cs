/*
 * Pairs a string TabId with a UserSong, both held as settable properties.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
    public class OnRequestOpenTab
    {
		public string TabId { get; set;}
        public UserSong Song { get; set;}
    }
}
