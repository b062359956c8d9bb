/*
 * Holds a SongRequest in NewSongRequest; OnUpvoteRequestSuccess has the same shape.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
    public class OnSongRequestSuccess
    {
        public SongRequest NewSongRequest;
    }
}
