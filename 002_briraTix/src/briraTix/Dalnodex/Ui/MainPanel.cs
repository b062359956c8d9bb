/*
 * Drives the main menu screen: it collects the DisplayPanel children of the current layout into
 * one panel per MainPanelState, shows one at a time and keeps the bottom bar highlight in step.
 * Setup must run before Open or any event, because it sets the static Instance, subscribes to the
 * EventBus and builds the panel map. Search results arriving as OnSendDisplayResults are routed by
 * search type to the panel that owns them. Other bus events go to every panel or to the requests
 * panel. Logout sets the state back to None, so the next Open picks a start page afresh.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using briraTix.Login;
using JetBrains.Annotations;
using briraTix.Dalnodex;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using static briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

namespace briraTix.Dalnodex.Ui
{
	public class MainPanel : BasePanel, InternetConnectionPanelInterface, EscapePossibleInterface, IEventListener<OnSendPlayedFullSong>, IEventListener<OnSendDisplayResults>, IEventListener<OnRequestChangeFavorite>, IEventListener<OnRequestLogout>, IEventListener<OnSendFulfilled>, IEventListener<OnSongRequestSuccess>, IEventListener<OnUpvoteRequestSuccess>, IEventListener<OnSendPlaybackStarted>, IEventListener<OnNotificatedSeenNewRequests>, IEventListener<OnSyncFinished>, IEventListener<OnSyncLanguagesFinished>, IEventListener<OnRefreshDisplay>
	{
		/// <summary>
		/// Enum order doubles as the index into the layout's bottomBarButtons and
		/// bottomBarActivated arrays, so HomePage is 0 through Lessons at 4; RequestSong and None
		/// are never used as indexes.
		/// </summary>
		public enum MainPanelState
		{
			HomePage,
			Library,
			Requests,
			Search,
			Lessons,
			RequestSong,
			None
		}

		[SerializeField]
		private DalnodexViewScrollerController scrollController;

		public DalnodexViewScrollerController DalnodexViewScroller;

		/// <summary>
		/// Set in Setup; the static Exitting property reads through it, so reading Exitting before
		/// Setup throws a NullReferenceException.
		/// </summary>
		private static MainPanel Instance;

		[SerializeField]
		private GameObject ReconnectGO;

		/// <summary>
		/// None means no page has been chosen yet; Open then picks a start page, and logout sets it
		/// back to None.
		/// </summary>
		private MainPanelState currentState = MainPanelState.None;

		/// <summary>
		/// Set when the application quits, so search results that arrive late are dropped instead
		/// of updating panels.
		/// </summary>
		private bool quitting;

		/// <summary>
		/// Set from the connection check after each sync; while false, the first report of internet
		/// coming up triggers an auto login.
		/// </summary>
		private bool hasLoggedWithInternetConnected;

		/// <summary>
		/// Cached status, compared in InternetConnectionStatusChanged so panels are only told about
		/// real changes.
		/// </summary>
		private bool internetIsUp = true;

		private bool exitting;

		private Dictionary<MainPanelState, DisplayPanel> dictOfDisplayPanels = new Dictionary<MainPanelState, DisplayPanel>();

		/// <summary>
		/// True until the first Open has either run the version check or found the device offline;
		/// logout sets it back to true.
		/// </summary>
		private bool firstOpen = true;

		public LayoutChooser layoutChooser => GuiManager.Instance.Layout;

		public MainMenuLayoutBase currentLayout => layoutChooser.CurrentLayout;

		public static bool Exitting => Instance.exitting;

		public override void Awake()
		{
			base.Awake();
			// Points the scroll controller at the active layout's body so lists render into it.
			scrollController.scroller = currentLayout.body;
		}

		public override void Setup()
		{
			Instance = this;
			EventBus.Instance.Subscribe(this);
			SetupSubDisplayPanels();
		}

		private void SetupSubDisplayPanels()
		{
			dictOfDisplayPanels = new Dictionary<MainPanelState, DisplayPanel>();
			// Passing true includes inactive panels, so hidden pages are registered too.
			DisplayPanel[] componentsInChildren = currentLayout.GetComponentsInChildren<DisplayPanel>(true);
			currentLayout.bottomLessonsPanel.SetActive(true);
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				// Each panel is keyed by the state it reports, so two panels with the same state
				// make Add throw an ArgumentException.
				dictOfDisplayPanels.Add(componentsInChildren[i].MainPanelState, componentsInChildren[i]);
				componentsInChildren[i].Setup(this);
			}
			// A HomePage panel must exist at this point; its group callbacks toggle the landscape
			// bars when the Home group is entered or left.
			dictOfDisplayPanels[MainPanelState.HomePage].OnEnteringGroup = HandleHomeEnterGroup;
			dictOfDisplayPanels[MainPanelState.HomePage].OnLeavingGroup = HandleHomeLeaveGroup;
		}

		public override void Open()
		{
			base.Open();
			AudioManager.PreloadAllSFX();
			exitting = false;
			internetIsUp = GuiManager.Instance.IsInternetUp;
			// Opening offline for the first time clears firstOpen, so the version check below is
			// skipped until a logout resets the flag.
			if (firstOpen && !internetIsUp)
			{
				firstOpen = false;
			}
			// The start page is Lessons for users enrolled in private classes, else Library when
			// offline, else HomePage.
			if (currentState == MainPanelState.None)
			{
				MainPanelState whichState = MainPanelState.HomePage;
				if (GuiManager.Instance.UserProfile.EnrolledInPrivateClasses)
				{
					whichState = MainPanelState.Lessons;
				}
				else if (!GuiManager.Instance.IsInternetUp)
				{
					whichState = MainPanelState.Library;
				}
				ChangeDisplayState(whichState, true);
			}
			// This runs on every Open, not just the first one, so the visible page's header and
			// list are refreshed, for example on returning from playback.
			dictOfDisplayPanels[currentState].UpdateMenuPanelHeaderForCurrentGroupDisplay();
			dictOfDisplayPanels[currentState].ReloadCurrentList(DisplayLoadType.BACK_FROM_PLAYBACK);
			ScreenHelper.ForcePortrait();
			MonoBehaviourSingleton<ScreenTransition>.Instance.FadeIn();
			// Both strings are parsed with System.Version. For example, NewestVersion "1.4.0"
			// against LastNewestVersion "1.3.2" compares greater, so
			// OnUserLoggedWithUpdatedVersion is posted. A malformed or null string makes the
			// constructor throw.
			if (firstOpen && GuiManager.Instance.IsInternetUp)
			{
				System.Version version = new System.Version(GuiManager.Instance.UserProfile.NewestVersion);
				System.Version value = new System.Version(GuiManager.Instance.UserProfile.LastNewestVersion);
				firstOpen = false;
				if (version.CompareTo(value) > 0)
				{
					this.PostEvent(new OnUserLoggedWithUpdatedVersion());
				}
			}
		}

		public override void Close()
		{
			base.Close();
			// Marks the panel as exiting and frees the cached thumbnails.
			exitting = true;
			ThumbnailCache.Unload();
		}

		void IEventListener<OnSendPlaybackStarted>.HandleEvent(OnSendPlaybackStarted message)
		{
			// The played history is re-requested at playback start only when a connection is
			// present.
			if (DataManager.Instance.IsInternetConnected)
			{
				this.PostEvent(new OnRequestPlayedHistory());
			}
		}

		void IEventListener<OnSyncLanguagesFinished>.HandleEvent(OnSyncLanguagesFinished message)
		{
			// A layout may have no Search panel, so the key is checked before the cast.
			if (dictOfDisplayPanels.ContainsKey(MainPanelState.Search))
			{
				((SearchDisplayPanel)dictOfDisplayPanels[MainPanelState.Search]).UpdateLanguagesList(message.ListOfLanguages);
			}
		}

		void IEventListener<OnSendDisplayResults>.HandleEvent(OnSendDisplayResults message)
		{
			// Results arriving after OnApplicationQuit are ignored.
			if (!quitting)
			{
				DisplayPanel displayPanel = null;
				// Routes each search type to the panel that owns that list; for example,
				// GenresSongs goes to HomePage and StoredSongs goes to Library.
				switch (message.SearchType)
				{
				case SearchTypes.RecentlyAdded:
				case SearchTypes.Popular:
				case SearchTypes.Jingles:
				case SearchTypes.BGM:
				case SearchTypes.BeginnerSongs:
				case SearchTypes.AllTags:
				case SearchTypes.AllPopular:
				case SearchTypes.AllRecentlyAdded:
				case SearchTypes.Genres:
				case SearchTypes.GenresSongs:
				case SearchTypes.GenresTopSongs:
					displayPanel = dictOfDisplayPanels[MainPanelState.HomePage];
					break;
				case SearchTypes.Classes:
				case SearchTypes.Lesson:
				case SearchTypes.LocalLessons:
					displayPanel = dictOfDisplayPanels[MainPanelState.Lessons];
					break;
				case SearchTypes.RequestAllFullfilledSongs:
					displayPanel = dictOfDisplayPanels[MainPanelState.Requests];
					// For fulfilled requests, the notification warning is shown if at least one
					// returned user song has not been notified yet. It stays visible until
					// OnNotificatedSeenNewRequests hides it.
					if (message.DictOfDisplayDatas != null && message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.USER_SONG) && message.DictOfDisplayDatas[DisplayObjectType.USER_SONG].Count > 0)
					{
						bool flag = false;
						for (int i = 0; i < message.DictOfDisplayDatas[DisplayObjectType.USER_SONG].Count; i++)
						{
							UserSong userSong = (UserSong)message.DictOfDisplayDatas[DisplayObjectType.USER_SONG][i];
							if (!userSong.hasBeenNotifiedIfRequested)
							{
								flag = true;
								break;
							}
						}
						if (flag)
						{
							currentLayout.requestNoficationWarning.SetActive(true);
						}
					}
					break;
				case SearchTypes.Favorites:
				case SearchTypes.Library:
				case SearchTypes.StoredSongs:
					displayPanel = dictOfDisplayPanels[MainPanelState.Library];
					break;
				case SearchTypes.World:
				case SearchTypes.WorldSearchRequests:
					displayPanel = dictOfDisplayPanels[MainPanelState.Search];
					break;
				case SearchTypes.UsersRequests:
				case SearchTypes.TrendingRequests:
					displayPanel = dictOfDisplayPanels[MainPanelState.Requests];
					break;
				case SearchTypes.UserFastTrackedRequests:
					displayPanel = dictOfDisplayPanels[MainPanelState.Requests];
					break;
				case SearchTypes.RecentlyPlayedHistory:
					displayPanel = dictOfDisplayPanels[MainPanelState.Library];
					break;
				case SearchTypes.LibraryAlbums:
					displayPanel = dictOfDisplayPanels[MainPanelState.Library];
					break;
				// Unknown types are logged and fall back to the Search panel, so displayPanel is
				// never null below.
				default:
					Debug.LogError("We should NOT be getting a SearchType of [" + message.SearchType + "]");
					displayPanel = dictOfDisplayPanels[MainPanelState.Search];
					break;
				}
				displayPanel.HandleReceiveDisplayObjectDatas(message);
				// The reconnect prompt is refreshed after every batch of results to match the
				// cached internet status.
				ReconnectGO.SetActive(!internetIsUp);
			}
		}

		/// <summary>
		/// A new request, an upvote and a fulfilment all refresh the request lists. The casts
		/// require the panels registered under these states to be those concrete types.
		/// </summary>
		void IEventListener<OnSongRequestSuccess>.HandleEvent(OnSongRequestSuccess message)
		{
			((RequestsDisplayPanel)dictOfDisplayPanels[MainPanelState.Requests]).UpdateAllRequests();
		}

		/// <summary>
		/// An upvote also reruns the similar-request search on the request song panel.
		/// </summary>
		void IEventListener<OnUpvoteRequestSuccess>.HandleEvent(OnUpvoteRequestSuccess message)
		{
			((RequestsDisplayPanel)dictOfDisplayPanels[MainPanelState.Requests]).UpdateAllRequests();
			((RequestSongPanel)dictOfDisplayPanels[MainPanelState.RequestSong]).FireRequestForSearchSimilarRequests();
		}

		void IEventListener<OnSendFulfilled>.HandleEvent(OnSendFulfilled message)
		{
			((RequestsDisplayPanel)dictOfDisplayPanels[MainPanelState.Requests]).UpdateAllRequests();
		}

		void IEventListener<OnNotificatedSeenNewRequests>.HandleEvent(OnNotificatedSeenNewRequests message)
		{
			if (currentLayout.requestNoficationWarning.activeSelf)
			{
				currentLayout.requestNoficationWarning.SetActive(value: false);
			}
		}

		void IEventListener<OnRequestLogout>.HandleEvent(OnRequestLogout message)
		{
			// Resetting currentState and firstOpen makes the next Open pick a start page and rerun
			// the version check. Every panel is cleared and told about the logout, and all bottom
			// bar slots return to their unselected look.
			exitting = true;
			firstOpen = true;
			currentState = MainPanelState.None;
			foreach (KeyValuePair<MainPanelState, DisplayPanel> dictOfDisplayPanel in dictOfDisplayPanels)
			{
				dictOfDisplayPanel.Value.Clear();
				dictOfDisplayPanel.Value.HandleLogout();
			}
			for (int i = 0; i < currentLayout.bottomBarButtons.Length; i++)
			{
				currentLayout.bottomBarButtons[i].SetActive(value: true);
				currentLayout.bottomBarActivated[i].SetActive(value: false);
			}
		}

		void IEventListener<OnRequestChangeFavorite>.HandleEvent(OnRequestChangeFavorite message)
		{
			foreach (KeyValuePair<MainPanelState, DisplayPanel> dictOfDisplayPanel in dictOfDisplayPanels)
			{
				dictOfDisplayPanel.Value.HandleFavorite(message);
			}
		}

		void IEventListener<OnSendPlayedFullSong>.HandleEvent(OnSendPlayedFullSong message)
		{
			// Only lesson songs are passed on as completed; other full plays are ignored here.
			if (message.Song.SongInfo.IsLessonFlag)
			{
				foreach (KeyValuePair<MainPanelState, DisplayPanel> dictOfDisplayPanel in dictOfDisplayPanels)
				{
					dictOfDisplayPanel.Value.HandleCompletedSong(message.Song);
				}
			}
		}

		void IEventListener<OnRefreshDisplay>.HandleEvent(OnRefreshDisplay message)
		{
			// A false status is ignored; a true status reloads the list of every panel.
			if (message.Status)
			{
				foreach (KeyValuePair<MainPanelState, DisplayPanel> dictOfDisplayPanel in dictOfDisplayPanels)
				{
					dictOfDisplayPanel.Value.ReloadCurrentList(DisplayLoadType.RELOAD);
				}
			}
		}

		void IEventListener<OnSyncFinished>.HandleEvent(OnSyncFinished message)
		{
			Debug.Log("On Sync Finished ");
			// The result of this check decides whether InternetConnectionStatusChanged may still
			// trigger an auto login.
			hasLoggedWithInternetConnected = DataManager.Instance.VerifyInternetConnection();
			int assignmentCount = DataManager.Instance.GetAssignmentCount(GuiManager.Instance.UserProfile);
			// Any change in the count shows the lesson warning, not only an increase. For example,
			// a stored 3 against a current 5 shows the warning and stores 5.
			if (PlayerPreferencesManager.AssignmentCountSinceLastLogin != assignmentCount)
			{
				currentLayout.lessonNoficationWarning.SetActive(value: true);
				PlayerPreferencesManager.AssignmentCountSinceLastLogin = assignmentCount;
			}
		}

		public MainPanelState GetCurrentState()
		{
			return currentState;
		}

		public DisplayPanel GetDisplay(MainPanelState targetState)
		{
			return dictOfDisplayPanels[targetState];
		}

		/// <summary>
		/// Order matters: the old tab's button is restored and its panel hidden before currentState
		/// changes, then the new tab is highlighted and its panel shown. For example, going from
		/// Library to Requests restores slot 1 and highlights slot 2.
		/// </summary>
		public void ChangeDisplayState(MainPanelState p_whichState, bool instant = false, string startGroupInsideState = null)
		{
			DataManager.Instance.VerifyInternetConnection();
			// In the landscape layout, the bars are hidden on HomePage and shown on every other
			// page.
			if (layoutChooser.IsLandscapeLayout())
			{
				((MainMenuLandscapeLayout)currentLayout).SetBarsActive(p_whichState != MainPanelState.HomePage);
			}
			// RequestSong and None have no bottom bar slot, so they are skipped when indexing the
			// arrays.
			if (currentState != MainPanelState.None && currentState != MainPanelState.RequestSong)
			{
				currentLayout.bottomBarButtons[(int)currentState].SetActive(value: true);
				currentLayout.bottomBarActivated[(int)currentState].SetActive(value: false);
			}
			if (dictOfDisplayPanels.ContainsKey(currentState))
			{
				dictOfDisplayPanels[currentState].Hide();
			}
			currentState = p_whichState;
			if (currentState != MainPanelState.RequestSong)
			{
				currentLayout.bottomBarButtons[(int)currentState].SetActive(value: false);
				currentLayout.bottomBarActivated[(int)currentState].SetActive(value: true);
				ReconnectGO.SetActive(!internetIsUp);
			}
			else if (layoutChooser.IsPortraitLayout())
			{
				// In the portrait layout, entering RequestSong hides the whole bottom bar.
				ActiveBottomBar(active: false);
			}
			if (dictOfDisplayPanels.ContainsKey(currentState))
			{
				// The optional group name lets a caller open the page directly inside one of its
				// groups.
				dictOfDisplayPanels[currentState].Show(startGroupInsideState);
			}
			// On every switch made while connected, fulfilled user songs are requested; their
			// results feed the request notification check in the display results handler.
			if (DataManager.Instance.IsInternetConnected)
			{
				this.PostEvent(new OnRequestFulfiledUserSongs());
			}
		}

		public void ActiveBottomBar(bool active)
		{
			currentLayout.bottomBarLayoutElement.gameObject.SetActive(active);
		}

		private void HandleHomeEnterGroup(string groupName)
		{
			if (groupName == "Home" && layoutChooser.IsLandscapeLayout())
			{
				((MainMenuLandscapeLayout)currentLayout).SetBarsActive(active: false);
			}
		}

		private void HandleHomeLeaveGroup(string groupName)
		{
			if (groupName == "Home" && layoutChooser.IsLandscapeLayout())
			{
				((MainMenuLandscapeLayout)currentLayout).SetBarsActive(active: true);
			}
		}

		public void Escape()
		{
			// The hardware back button is handled by whichever page is currently shown.
			dictOfDisplayPanels[currentState].HandleHardwareBackButton();
		}

		public void OnBackButton()
		{
			// Any exception from the page's back handling is caught and only logged.
			try
			{
				dictOfDisplayPanels[currentState].OnBackButtonPressed();
				// Going back on HomePage in landscape can return to the Home group, so the bars
				// are hidden again.
				if ((layoutChooser.IsLandscapeLayout() && currentState == MainPanelState.HomePage))
				{
					((MainMenuLandscapeLayout)currentLayout).SetBarsActive(active: false);
				}
			}
			catch (Exception)
			{
				Debug.Log("OnbackButton Exception");
			}
		}

		public void InternetConnectionStatusChanged(bool p_isInternetUp)
		{
			// Auto login needs three things: no connected login recorded yet, the internet now up,
			// and stored credentials found. The flag then blocks repeats; the single & still
			// short-circuits before AutoLoginData.Get through the following &&.
			if ((!hasLoggedWithInternetConnected & p_isInternetUp) && AutoLoginData.Get(out var Email, out var Password, out var WhichNetwork))
			{
				hasLoggedWithInternetConnected = true;
				EventBus.Instance.PostEvent(new OnRequestAutoLogin
				{
					Email = Email,
					Password = Password,
					WhichNetwork = WhichNetwork
				});
			}
			// Only a real change is acted on: every panel is told the new status, and the
			// reconnect prompt is toggled.
			if (internetIsUp != p_isInternetUp)
			{
				internetIsUp = p_isInternetUp;
				foreach (KeyValuePair<MainPanelState, DisplayPanel> dictOfDisplayPanel in dictOfDisplayPanels)
				{
					dictOfDisplayPanel.Value.HandleChangedInternetStatus(internetIsUp, true);
				}
				ReconnectGO.SetActive(!internetIsUp);
			}
		}

		[UsedImplicitly]
		public void ButtonForceLogout()
		{
			// Posts the logout first, which this panel also handles to reset itself, and then
			// shows only the login panel.
			this.PostEvent(new OnRequestLogout());
			GuiManager.Instance.ActivateExclusivePanel(PanelType.Login);
		}

		[UsedImplicitly]
		public void ReLogIn()
		{
			DataManager.Instance.VerifyInternetConnection();
		}

		[UsedImplicitly]
		private void OnApplicationQuit()
		{
			quitting = true;
		}

		[UsedImplicitly]
		private void OnApplicationFocus(bool hasFocus)
		{
			// On losing focus, the experience is ended with ApplicationIsQuitting false, and
			// PlayerPrefs is written to storage.
			if (!hasFocus)
			{
				EventBus.Instance.PostEvent(new OnExperienceEnd
				{
					ApplicationIsQuitting = false
				});
				PlayerPrefs.Save();
			}
		}

		[UsedImplicitly]
		public void HomePageButtonPressed()
		{
			ChangePanelState(MainPanelState.HomePage);
		}

		[UsedImplicitly]
		public void LibraryButtonPressed()
		{
			ChangePanelState(MainPanelState.Library);
		}

		[UsedImplicitly]
		public void SearchButtonPressed()
		{
			ChangePanelState(MainPanelState.Search);
		}

		[UsedImplicitly]
		public void RequestsButtonPressed()
		{
			ChangePanelState(MainPanelState.Requests);
		}

		[UsedImplicitly]
		public void LessonsButtonPressed()
		{
			ChangePanelState(MainPanelState.Lessons);
			// Opening Lessons dismisses the new-assignment warning set by OnSyncFinished.
			if (currentLayout.lessonNoficationWarning.activeSelf)
			{
				currentLayout.lessonNoficationWarning.SetActive(value: false);
			}
		}

		private void ChangePanelState(MainPanelState state)
		{
			// Pressing the tab that is already shown does nothing, so its page is not hidden and
			// shown again.
			if (currentState != state)
			{
				ChangeDisplayState(state);
			}
		}
	}
}
