using System;
using System.Collections.Generic;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;

namespace briraTix.Dalnodex.DalnodexAnalytics
{
	/// <summary>
	/// Counts what the user does while the playback panel is open: practice time, time spent playing,
	/// loops, shares, recordings, metronome and speed. The counters are running totals since the panel
	/// opened or since the last ResetCounters; reading playAnalytics brings the times up to date.
	/// </summary>
	public class PlaybackAnalyticsManager : IEventListener<OnSendPlaybackPanelOpenedOrClosed>, IEventListener<OnSendPlayEnabled>,
		IEventListener<OnSendPlayedFullSong>, IEventListener<OnLoopPlayed>, IEventListener<OnKaroakeShare>,
		IEventListener<OnMetronomeOn>, IEventListener<OnSpeedChanged>, IEventListener<OnSendRecording>
	{
		private static PlaybackAnalyticsManager instance;

		private readonly PlayAnalytics analytics = new PlayAnalytics { sectionLoops = new List<Section>() };

		private DateTime? sessionStart;

		private DateTime? playStart;

		private int playedBeforeStart;

		public static PlaybackAnalyticsManager Instance
		{
			get { return instance ?? (instance = new PlaybackAnalyticsManager()); }
		}

		/// <summary>
		/// True while the song is playing.
		/// </summary>
		public bool playState
		{
			get { return playStart.HasValue; }
		}

		public PlayAnalytics playAnalytics
		{
			get
			{
				DateTime now = DateTime.Now;
				analytics.totalPracticeTime = getSessionDuration(now);
				analytics.playAlongTime = playedBeforeStart + (playStart.HasValue ? (int)(now - playStart.Value).TotalSeconds : 0);
				return analytics;
			}
		}

		/// <summary>
		/// Starts counting for the logged-in user.
		/// </summary>
		public void Initialize(string email)
		{
			analytics.userEmail = email;
			sessionStart = null;
			playStart = null;
			ResetCounters();
			EventBus.Instance.Subscribe(this);
		}

		/// <summary>
		/// Seconds since the playback panel opened or the counters were last reset; 0 while it is closed.
		/// </summary>
		public int getSessionDuration(DateTime now)
		{
			return sessionStart.HasValue ? (int)(now - sessionStart.Value).TotalSeconds : 0;
		}

		public void ResetCounters()
		{
			analytics.ResetCounters();
			playedBeforeStart = 0;
			DateTime now = DateTime.Now;
			sessionStart = sessionStart.HasValue ? now : (DateTime?)null;
			playStart = playStart.HasValue ? now : (DateTime?)null;
		}

		public void HandleEvent(OnSendPlaybackPanelOpenedOrClosed message)
		{
			sessionStart = message.Opened ? (DateTime?)message.DateTime : null;
			if (!message.Opened)
			{
				HandleEvent(new OnSendPlayEnabled { Enabled = false });
			}
		}

		public void HandleEvent(OnSendPlayEnabled message)
		{
			if (message.Enabled && !playStart.HasValue)
			{
				playStart = DateTime.Now;
			}
			else if (!message.Enabled && playStart.HasValue)
			{
				playedBeforeStart += (int)(DateTime.Now - playStart.Value).TotalSeconds;
				playStart = null;
			}
		}

		public void HandleEvent(OnSendPlayedFullSong message)
		{
			analytics.playedFullSong = true;
		}

		public void HandleEvent(OnLoopPlayed message)
		{
			analytics.loopedSection = true;
			analytics.sectionLoops.Add(new Section { StartSection = message.loopStart, EndSection = message.loopEnd });
		}

		public void HandleEvent(OnKaroakeShare message)
		{
			analytics.numberOfShares++;
		}

		public void HandleEvent(OnMetronomeOn message)
		{
			analytics.usedMetronome |= message.TurnedOn;
		}

		public void HandleEvent(OnSpeedChanged message)
		{
			analytics.speed = message.speedValue;
			analytics.tempo = message.tempoValue;
		}

		public void HandleEvent(OnSendRecording message)
		{
			analytics.recordingCreated = true;
		}
	}
}
