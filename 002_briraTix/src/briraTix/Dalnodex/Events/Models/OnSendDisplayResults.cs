/*
 * Carries a search outcome: its type and string, display data keyed by DisplayObjectType,
 * world-search songs keyed by sub-category, class and genre details, and flags.
 * AnalyticsController reads SearchType, SearchString, FoundString and DictListsSearchedSongs.
 */
using System.Collections.Generic;
using static briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models {
    public class OnSendDisplayResults {
        public SearchTypes SearchType;
        public bool FoundString;
        public Dictionary<DisplayObjectType,List<object>> DictOfDisplayDatas;
        public string SearchString;
        public Dictionary<WorldSearchSubCategories, List<UserSong>> DictListsSearchedSongs;
        public ClassInfo classInfo;
        public string SearchedGenre;
        public bool Successfull;
    }
}
