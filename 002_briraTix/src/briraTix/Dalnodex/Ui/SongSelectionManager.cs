using System;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Ui
{
    /// <summary>
    /// Adds the user to an existing song request (an upvote). Success comes back as
    /// OnUpvoteRequestSuccess and fresh request lists; a failure takes down the blocker the caller
    /// put up while waiting.
    /// </summary>
    public class SongSelectionManager
    {
        public static SongSelectionManager Instance { get; } = new SongSelectionManager();

        public void SelectSongRequest(SongRequest songRequest, Action<bool> finishCallback = null)
        {
            EventBus.Instance.PostEvent(new OnSendSongRequestAddToList
            {
                AddToSongRequest = songRequest,
                FinishCallback = success =>
                {
                    if (!success)
                    {
                        Blocker.Instance.Hide();
                    }
                    finishCallback?.Invoke(success);
                }
            });
        }
    }
}
