/*
 * Three playback event types, each carrying the song concerned. The two panel events add a
 * duration or an open/closed state, plus a timestamp. All of them sit in Models, so EventBus can
 * deliver them.
 */
using System;
using briraTix.Dalnodex.Models;
namespace briraTix.Dalnodex.Events.Models
{

	public class OnSendPlaybackPanelDuration
    {
        public UserSong Song { get; set; }

        public float Duration { get; set; }

        public DateTime DateTime { get; set; }

        public bool FlushTime { get; set; }
	}

    public class OnSendPlaybackPanelOpenedOrClosed
    {
        public UserSong Song { get; set; }

        public bool Opened { get; set; }

        public DateTime DateTime { get; set; }
    }
    public class OnSendPlaybackStarted
    {
        public UserSong Song { get; set; }
    }
}
