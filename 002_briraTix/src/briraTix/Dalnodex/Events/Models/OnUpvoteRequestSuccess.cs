/*
 * Has the same shape as OnSongRequestSuccess: one SongRequest in NewSongRequest.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
    public class OnUpvoteRequestSuccess
    {
        public SongRequest NewSongRequest;
    }
}
