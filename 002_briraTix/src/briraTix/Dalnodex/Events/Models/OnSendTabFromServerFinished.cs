/*
 * AnalyticsController compares the ServerGUID of this UserSong with its pending tab requests to
 * pair this result with its request.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models {
    public class OnSendTabFromServerFinished {
        public bool Success;
        public string DecryptedMidiFilePath;
        public UserSong UserSong;
    }
}
