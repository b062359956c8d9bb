/*
 * Wraps one SongInfo in a settable property.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
    public class OnSendSongInfo
    {
        public SongInfo SongInfo {get;set;}
    }
}
