/*
 * Pairs a SongRequest to add with a callback that receives a success flag.
 */
using System;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models {
    public class OnSendSongRequestAddToList {
        public SongRequest AddToSongRequest;
        public Action<bool> FinishCallback;
    }
}
