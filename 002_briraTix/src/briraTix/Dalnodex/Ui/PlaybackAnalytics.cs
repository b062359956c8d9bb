/*
 * Listens to the player's playback events and keeps a small running state: the loaded song's
 * measure count, whether it is playing, the loop settings and a loop count. From that state it
 * raises its own events when playback starts or stops and when a full play-through is detected. It
 * also forwards loop, video, metronome and tempo changes to the event bus. The subscription is
 * made in the static constructor, which runs the first time the class is used.
 */
using Component_MnkPlayer;
using System;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.DalnodexAnalytics;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Models.Dummie;

namespace briraTix.Dalnodex.Ui {
	public static class PlaybackAnalytics {
		public static event Action PlayedFullSong;

		public static event Action<bool> StartedOrStoppedPlayback;

		/// <summary>
		/// A struct held in a non-readonly static field, so Reset and the field writes below change
		/// the stored value directly.
		/// </summary>
		private static State state;

		static PlaybackAnalytics() {
			// Removing the handler before adding it keeps a single subscription.
			PlaybackEvents.Event -= HandlePlaybackEvent;
			PlaybackEvents.Event += HandlePlaybackEvent;
		}

		private static void HandlePlaybackEvent(PlaybackEvents.Events type, object value = null) {
			switch (type) {
			case PlaybackEvents.Events.Load:
				state.Reset();
				state.measureCount = (int) value;
				break;

			case PlaybackEvents.Events.Play: {
					// Each case casts value to the payload type its event carries; a different
					// type throws InvalidCastException.
					var pair = (PlaybackEvents.Pair<bool, int>) value;
					bool isPlaying = pair.A;
					bool wasPlaying = state.isPlaying;
					int startMeasure = pair.B;

					if (isPlaying && !wasPlaying) {
						if (StartedOrStoppedPlayback != null) {
							StartedOrStoppedPlayback(true);
						}
						state.isPlaying = true;
						state.loopCount = 0;						
						state.startMeasure = startMeasure;
					} else if (!isPlaying && wasPlaying) {
						if (StartedOrStoppedPlayback != null) {
							StartedOrStoppedPlayback(false);
						}
						// A full play-through counts only when the recorded start measure is 2 or
						// lower. Example: measureCount 40, started at 1 and stopped at measure 39
						// gives 39 >= 39 and raises PlayedFullSong. A loop ending at measure 39
						// that wrapped at least once also qualifies.
						if(state.startMeasure <= 2) {
							bool playedFullSongWithoutLoop = startMeasure >= state.measureCount - 1;
							bool playedFullLoopSong = state.isLooping && state.loopCount > 0 && state.loopEnd >= state.measureCount - 1;

							if ((playedFullSongWithoutLoop || playedFullLoopSong) && PlayedFullSong != null) {
								PlayedFullSong();
							}
						}
						
						state.isPlaying = false;
					}
				}
				break;

			case PlaybackEvents.Events.SetStartMeasure:
				state.startMeasure = (int) value;
				break;

			case PlaybackEvents.Events.SetLoopRange: {
					var pair = (PlaybackEvents.Pair<int, int>) value;
					state.loopStart = pair.A;
					state.loopEnd = pair.B;
				}
				break;

			case PlaybackEvents.Events.SetLoopMode:
				var loopMode = (PlaybackView.LoopMode) value;
				state.isLooping = loopMode != PlaybackView.LoopMode.Off;
				break;

			case PlaybackEvents.Events.LoopPlayed:
				state.loopCount++;
				EventBus.Instance.PostEvent(new OnLoopPlayed() {
					loopStart = state.loopStart,
					loopEnd = state.loopEnd
				});
			
				break;

			case PlaybackEvents.Events.VideoPlayed:
				EventBus.Instance.PostEvent(new OnKaroakeShare());
				break;
				
			case PlaybackEvents.Events.MetronomeOnOff: {
					var metronomeOn = (bool) value;			
					EventBus.Instance.PostEvent(new OnMetronomeOn() {
						TurnedOn = (bool) value
					});
					break;
				}

			case PlaybackEvents.Events.SetTempo: {
					var tempo = (PlaybackEvents.Pair<float, float>) value;
					float tempoValue = tempo.A;
					float speedValue = tempo.B;

					EventBus.Instance.PostEvent(new OnSpeedChanged() {
						speedValue = speedValue,
						tempoValue = tempoValue
					});
				}

				break;
			}
		}

		public static bool IsLooping() {
			return state.isLooping;
		}

		private struct State {
			public bool isPlaying;

			public bool isLooping;
			public int loopCount;
			public int loopEnd;
			public int measureCount;
			public int startMeasure;
			public int loopStart;

			public void Reset() {
				startMeasure = 1;
				isPlaying = false;
				measureCount = 1;
				isLooping = false;
				loopCount = 0;
				loopEnd = 1;
			}
		}
	}
}
