/*
 * Returns the song-request matches and existing songs found for a search string; both lists start
 * empty, so a result that is never filled reads as zero items.
 */
using System.Collections.Generic;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models {
    public class OnSendMatchingRequestResults {
        public List<SongRequest> SimilarMatchingSongRequests = new List<SongRequest>();
        public List<UserSong> ExistingSongs = new List<UserSong>();
        public string SearchString;
        public bool Sucess;
        public MatchingRequestsSearchType RequestsType;
    }
}
