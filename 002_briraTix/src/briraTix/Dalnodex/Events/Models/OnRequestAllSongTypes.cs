/*
 * Holds a TagList of TagName entries, a type imported statically from SongInfo.
 */
using System.Collections.Generic;
using static briraTix.Dalnodex.Models.SongInfo;

namespace briraTix.Dalnodex.Events.Models {
    public class OnRequestAllSongTypes {
        public List<TagName> TagList;
    }
}
