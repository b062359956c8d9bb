/*
 * Event carrying the user song whose tab is requested.
 */
using briraTix.Dalnodex.Models;
namespace briraTix.Dalnodex.Events.Models
{
    public class OnRequestTabFromServer
    {
        public UserSong Song { get; set; }
    }
}
