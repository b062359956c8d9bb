/*
 * Hosts the song player screen. It builds the player once, fills the song header and reports how
 * long the user spends on the screen. Setup subscribes the panel to the event bus. Open forces
 * landscape, keeps the screen awake and creates the player on first use; SetTabData then records
 * the song, fills the header and posts the opened event. While the panel is open, Update counts
 * active time and posts a duration every minute unless looping, and it stops counting after five
 * idle minutes. Close posts the final duration and the closed event, unloads the song and clears
 * it.
 */
using System.Collections;
using Component_MnkPlayer;
using Component_SongPlayer;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Internal;
using briraTix.Dalnodex.DalnodexAnalytics;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Models.Dummie;
using briraTix.Dalnodex.Setup;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace briraTix.Dalnodex.Ui {
	public class PlaybackPanel : BasePanel, EscapePossibleInterface {
		/// <summary>
		/// Seconds of active, non-looping time between duration posts from Update.
		/// </summary>
		private const float FlushDuration = 60;
		/// <summary>
		/// Idle seconds, in unscaled time, before Update stops counting open time.
		/// </summary>
		private const float InactiveDuration = 300;
		private bool autoShowHelp;
		private int currentDebugSongIndex;
		private bool initialized;					
		private System.DateTime enterTime;		
		private bool IsFavorite;
		private bool isInactive;//if is inactive for 5 minutes, means is inactive
		private float isInactiveTimer; //5 minutes count down duration
		private bool isOpen;
		/// <summary>
		/// Active seconds accumulated since the last posted duration.
		/// </summary>
		private float isOpenTimer;
		private UserSong userSong;
		[SerializeField] private RectTransform body;

		[SerializeField] private GameObject premiumMarker;

		[SerializeField] private GameObject debugObject;

		[SerializeField] private ToggleGameObjectButton favoriteButton = null;

		[SerializeField] private GameObject loadingHeader;

		[SerializeField] private SongPackagePlayer playerPrefab;

		[SerializeField] private Text songArtistLabel;

		[SerializeField] private Text songTitleLabel;

		private readonly OnRequestChangeFavorite requestChangeFavorite = new OnRequestChangeFavorite();

		private readonly OnSendSongInfo sendSongInfo = new OnSendSongInfo();

		public SongPackagePlayer Player { get; private set; }

		public void AutoShowHelp() {
			autoShowHelp = true;
		}

		public override void Close() {
			isOpen = false;	
			// Time spent while looping is reported as 0. Both posts read userSong and enterTime
			// before userSong is cleared at the end.
			EventBus.Instance.PostEvent(new OnSendPlaybackPanelDuration() {
				Song = userSong,
				DateTime = enterTime,
				Duration = PlaybackAnalytics.IsLooping() ? 0 : isOpenTimer,
				FlushTime = false
			});
			isOpenTimer = 0;
			
			EventBus.Instance.PostEvent(new OnSendPlaybackPanelOpenedOrClosed() {
				Song = userSong,
				DateTime = enterTime,
				Opened = false
			});

			base.Close();
			// Player is created by the first Open, so Close and Escape rely on an earlier Open.
			Player.UnloadSong();
			ScreenHelper.ChangeSleep(true);
			userSong = null;
		}

		public void Escape() {
			// The player gets the first chance to handle escape. Only when it reports nothing
			// handled does the panel close and go back to the menu.
			if (Player.Escape()) {
				return;
			}
			Close();
			OnShowMenu();
		}

		public void LoadDebugSong(int index) {
			DebugSongsData debugSongsData = DebugSongs.Instance;

			if (debugSongsData == null) {
				return;
			}

			// 1 steps back, 2 steps forward and any other value reloads the current song; the
			// index wraps at both ends. Example: with 3 songs, next from 2 gives 0 and previous
			// from 0 gives 2.
			if (index == 1) {
				currentDebugSongIndex--;
			} else if (index == 2) {
				currentDebugSongIndex++;
			}

			int count = debugSongsData.Zips.Length;

			if (currentDebugSongIndex >= count) {
				currentDebugSongIndex = 0;
			}

			if (currentDebugSongIndex < 0) {
				currentDebugSongIndex = count - 1;
			}

			string songName = debugSongsData.Zips[currentDebugSongIndex].name;

			UserSong song = new UserSong {
				SongInfo = new SongInfo {
					ServerGUID = "DebugSong",
					Artist = "DebugSong" + currentDebugSongIndex,
					SongName = songName
				}
			};

			ApplicationContext.Instance.GetInstance<Orchestrator>().SetLastRequestedSong(song);
			ApplicationContext.Instance.GetInstance<Orchestrator>().OpenTab(song);
		}

		public void OnOpenSongInfo() {
			if (PlaybackLoader.IsPlayback) {
				AudioManager.PlaySFX(Sounds.Error);
				return;
			}
			
			Player.View.ButtonSongInfoPressed();
		}

		public void OnShowMenu() {
			if (PlaybackLoader.IsPlayback) {
				AudioManager.PlaySFX(Sounds.Error);
				return;
			}

			AudioManager.PlaySFX(Sounds.WindowClose);
			ScreenTransition screenTransition = MonoBehaviourSingleton<ScreenTransition>.Instance;

			// The panel switch is passed as the fade-out callback rather than done here.
			screenTransition.FadeOut(() => {
				MonoBehaviourSingleton<GuiManager>.Instance.ActivateExclusivePanel(PanelType.MainPanel, PanelType.MenuPanel);
			}, "Please wait");
		}

		public void OnToggleFavorite() {
			// Does nothing without a song or an internet connection. Otherwise it flips the flag
			// locally and on the song, then posts the change request.
			if (userSong == null || !DataManager.Instance.HasInternetConnection()) {
				return;
			}

			if (PlaybackLoader.IsPlayback) {
				AudioManager.PlaySFX(Sounds.Error);
				return;
			}

			IsFavorite = !IsFavorite;
			userSong.FavoriteFlag = IsFavorite;
			SetFavorite();

			// One event instance is reused for every request.
			requestChangeFavorite.Song = userSong;
			this.PostEvent(requestChangeFavorite);

			AudioManager.PlaySFX(IsFavorite ? Sounds.Favorite_inactive : Sounds.Favorite_active);
		}

		public override void Open() {
			base.Open();
			ScreenHelper.ChangeSleep(false);
			ScreenHelper.ForceLandscape();
			InitializeIfNeeded();
			songTitleLabel.text = string.Empty;
			songArtistLabel.text = string.Empty;
			premiumMarker.SetActive(false);
			loadingHeader.SetActive(true);

			// Disabling the player for one frame and then enabling it makes its components run
			// their disable and enable handlers again.
			StartCoroutine(RefreshSongPlayer());
			ScreenTransition screenTransition = MonoBehaviourSingleton<ScreenTransition>.Instance;
			screenTransition.FadeIn();
		}

		private IEnumerator RefreshSongPlayer() {
			Player.gameObject.SetActive(false);
			yield return null;
			Player.gameObject.SetActive(true);
		}

		public void SetTabData(TabDisplayData tab) {
			userSong = tab.UserSong;
			isOpen = true;
			isOpenTimer = 0;
			isInactive = false;
			isInactiveTimer = 0;
			enterTime = DateTime.Now;
			
			EventBus.Instance.PostEvent(new OnSendPlaybackPanelOpenedOrClosed() {
				Song = userSong,
				DateTime = enterTime,
				Opened = true				
			});
			
			var songInfo = tab.UserSong.SongInfo;
			songTitleLabel.text = songInfo.SongName;
			songArtistLabel.text = songInfo.Artist;
			premiumMarker.SetActive(songInfo.IsPremium);

			// The artist label falls back to the music director, then to "N/A", each time the
			// previous value is null or empty.
			if (string.IsNullOrEmpty(songArtistLabel.text)) {
				songArtistLabel.text = songInfo.MusicDirector;
			}

			if (string.IsNullOrEmpty(songArtistLabel.text)) {
				songArtistLabel.text = "N/A";
			}

			loadingHeader.SetActive(false);

			sendSongInfo.SongInfo = tab.UserSong.SongInfo;
			this.PostEvent(sendSongInfo);
			if (userSong != null) {
				IsFavorite = userSong.FavoriteFlag;
				SetFavorite();
			}
		}

		public override void Setup() {
			base.Setup();
			EventBus.Instance.Subscribe(this);
		}

		private void InitializeIfNeeded() {
			if (initialized) {
				return;
			}
			PlaybackController.Instance.Initialize(this);

			// With worldPositionStays false, the player keeps its prefab's local layout under
			// body.
			Player = Instantiate(playerPrefab, body, false);
			Player.Initialize(ScreenHelper.IsTablet(), PlaybackController.CreateInstrumentLoader());
			Player.SetHeaderHeight(72f);

			Player.Share += PlaybackController.Instance.ShareRecording;
			Player.Controller.InstrumentDownloader = PlaybackController.Instance.TryToDownloadInstruments;
			Player.SetPageViewHook(OnPageViewOpenOrClose);

			// These handlers subscribe to static events and read userSong when they fire, so each
			// post names the song open at that moment. The initialized flag keeps them from being
			// added twice.
			PlaybackAnalytics.PlayedFullSong += () => {
				EventBus.Instance.PostEvent(new OnSendPlayedFullSong() {
					Song = userSong
				});

			};
			PlaybackAnalytics.StartedOrStoppedPlayback += (started) => {
				EventBus.Instance.PostEvent(new OnSendPlayEnabled() {
					Enabled = started
				});
				if (started) {
					EventBus.Instance.PostEvent(new OnSendPlaybackStarted() {
						Song = userSong
					});
				}
			};
			debugObject.SetActive(PlaybackLoader.IsPlayback);
			initialized = true;
		}

		private void OnPageViewOpenOrClose(bool open) {
			// On mobile, opening the page view switches the canvas to a portrait reference of
			// 750x1334 matched on height. Closing it returns to 1334x750 matched on width.
			if (!Application.isMobilePlatform) {
				return;
			}

			var scaler = GetComponentInParent<CanvasScaler>();

			if (scaler != null) {
				if (open) {
					scaler.referenceResolution = new Vector2(750, 1334);
					scaler.matchWidthOrHeight = 1;
				} else {
					scaler.referenceResolution = new Vector2(1334, 750);
					scaler.matchWidthOrHeight = 0;
				}
			}

			if (open) {
				ScreenHelper.ForcePortrait();
			} else {
				ScreenHelper.ForceLandscape();
			}
		}

		private void SetFavorite() {
			if (userSong != null) {
				favoriteButton.SetToggle(userSong.FavoriteFlag);
			}
		}

		private void Update() {
			if (isOpen) {
				if (!isInactive) {
					// Unscaled time keeps the counters independent of Time.timeScale. The panel
					// does not become inactive while looping.
					isInactiveTimer += Time.unscaledDeltaTime;
					if (isInactiveTimer >= InactiveDuration) {
						if (!PlaybackAnalytics.IsLooping()) {
							isInactive = true;
							Debug.Log("PlaybackPanel: Became inactive! " + InactiveDuration + " " + System.DateTime.Now);
						}
					}
				}

				// A primary click or touch resets the idle timer and makes the panel active again.
				if (Input.GetMouseButtonDown(0)) {
					isInactiveTimer = 0;

					if (isInactive) {
						isInactive = false;
						Debug.Log("PlaybackPanel: Became active!");
					}
				}

				if (!isInactive) {
					isOpenTimer += Time.unscaledDeltaTime;

					// Example: 150 active seconds without looping post about 60 at each of two
					// flushes, and Close posts about 30. While looping, the timer keeps growing
					// and the flush is retried every frame.
					if (isOpenTimer >= FlushDuration) {
						if (!PlaybackAnalytics.IsLooping()) {
							Debug.Log("Playback Panel Update Flush call " + isOpenTimer + " " + "PLAY STATE " + PlaybackAnalyticsManager.Instance.playState);

							EventBus.Instance.PostEvent(new OnSendPlaybackPanelDuration() {
								Song = userSong,
								DateTime = enterTime,
								Duration = isOpenTimer,
								FlushTime = true
							});

							isOpenTimer = 0;
						}
					}
				}				
			}

			if (PlaybackController.Instance == null) {
				return;
			}

			if (!PlaybackController.Instance.IsInitialized) {
				return;
			}

			if (Player == null) {
				return;
			}

			// Help opens at most once per AutoShowHelp call, and only after the controller is
			// initialized, the player exists and a song is set.
			if (autoShowHelp && userSong != null) {
				autoShowHelp = false;
				PlayerPreferencesManager.IsFirstTimeInPlayback = false;
				Player.View.ButtonHelpPressed();
			}
		}
	}
}
