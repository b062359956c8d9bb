/*
 * Drives a song-request screen. The user types a song name and optional details, sees matching
 * existing songs and similar requests, and then either picks one or sends a new request. Each edit
 * restarts a 0.2 second WaitToSearch coroutine. DoSearch then posts two search events on the
 * EventBus, and the replies come back through HandleEvent, which fills the Existing Songs and
 * Similar Requests groups and reloads the list. PanelState (WAITING, SEARCHING, NEWREQUEST)
 * decides which groups, buttons and overlays are visible. Setup must run first, because it creates
 * the groups and the reused request event that later calls depend on.
 */
using System.Collections;
using System.Collections.Generic;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UserSong = briraTix.Dalnodex.Models.UserSong;
using System.Text.RegularExpressions;
using System.Linq;
using System;

namespace briraTix.Dalnodex.Ui
{
    public class RequestSongPanel : DisplayPanel, IEventListener<OnSendMatchingRequestResults>
    {
        /// <summary>
        /// Group IDs passed to CreateGroupWithHeader and GetGroupByID. RequestSong is the main
        /// group, and the other three are groups placed inside it. NewRequest is also used as the
        /// header heading.
        /// </summary>
        const string ExistingSongs = "Existing Songs";
        const string NewRequest = "New Request";
        const string RequestSong = "Request Songs";
        const string SimilarExistingRequests = "Similar Requests";

        /// <summary>
        /// Main panel state that HandleBackButton and HandleChangedInternetStatus return to when
        /// leaving this panel.
        /// </summary>
        [HideInInspector]
        public MainPanel.MainPanelState PreviousMainPanelState;

        /// <summary>
        /// Group ID passed along with PreviousMainPanelState when returning to the main panel.
        /// </summary>
        [HideInInspector]
        public string PreviousGroupID;

        [SerializeField]
        Button SendRequestButton;

        /// <summary>
        /// Active only in NEWREQUEST state; WAITING and SEARCHING hide it.
        /// </summary>
        [SerializeField]
        GameObject DummyHide;

        /// <summary>
        /// Form holding the input fields. Show reparents it into the main layout header, and Hide
        /// moves it back under this object.
        /// </summary>
        [SerializeField]
        GameObject gameObjectRequestSongPanel;

        [SerializeField]
        CustomDisplay StillNoMatchButtonPrefab;

        /// <summary>
        /// Clear buttons matched to InputFields by index. DoSearch reads InputFields[i] for each
        /// entry, so this array must not be longer than InputFields.
        /// </summary>
        [SerializeField]
        GameObject[] CancelInputFieldButton;

        /// <summary>
        /// Order, as FillSongRequestEvent reads it: 0 song name, 1 movie, 2 music director, 3
        /// artist, 4 lyricist, 5 year, 6 album. At least seven entries are required.
        /// </summary>
        [SerializeField]
        InputField[] InputFields;

        /// <summary>
        /// Latest similar-request results. SaveButtonPressed checks them before posting a new
        /// request; a failed or empty reply replaces them with an empty list.
        /// </summary>
        [SerializeField]
        List<SongRequest> lastMatchingSuggestions;

        /// <summary>
        /// One event object reused for every save; FillSongRequestEvent overwrites all its fields
        /// before each post.
        /// </summary>
        OnSendSongRequest onSendSongRequest;

        /// <summary>
        /// Trimmed song name of the latest search. DoSearch skips a repeat of it, and HandleEvent
        /// drops replies that do not match it.
        /// </summary>
        private string previousSearch;

        PanelState StateOfPanel;

        /// <summary>
        /// Subscribing registers HandleEvent for search results. The groups must exist before
        /// ChangeRequestSongPanelState runs, because that method looks them up by ID.
        /// </summary>
        public override void Setup(MainPanel mainPanel)
        {
            EventBus.Instance.Subscribe(this);
            base.Setup(mainPanel);
            this.mainGroupID = RequestSong;
            this.currentGroupID = this.mainGroupID;
            this.InitializeListOfGroupDatas();
            this.ChangeRequestSongPanelState(PanelState.WAITING);
            this.SetupRegexFilters();
            this.onSendSongRequest = new OnSendSongRequest();
        }

        private void SetupRegexFilters()
        {
            // Matches runs of characters other than digits, ASCII letters and space, which Replace
            // strips. For example, "ab-c!" becomes "abc". Writing the cleaned text back raises
            // onValueChanged again, but that pass removes nothing. Index 5 (year) gets no filter.
            var whiteList = "[^0-9a-zA-Z ]+";
            InputFields[0].onValueChanged.AddListener(p_value => InputFields[0].text = Regex.Replace(p_value, whiteList, ""));
            InputFields[1].onValueChanged.AddListener(p_value => InputFields[1].text = Regex.Replace(p_value, whiteList, ""));
            InputFields[2].onValueChanged.AddListener(p_value => InputFields[2].text = Regex.Replace(p_value, whiteList, ""));
            InputFields[3].onValueChanged.AddListener(p_value => InputFields[3].text = Regex.Replace(p_value, whiteList, ""));
            InputFields[4].onValueChanged.AddListener(p_value => InputFields[4].text = Regex.Replace(p_value, whiteList, ""));
            InputFields[6].onValueChanged.AddListener(p_value => InputFields[6].text = Regex.Replace(p_value, whiteList, ""));
        }

        /// <summary>
        /// Initializes the list of group datas.
        /// </summary>
        private void InitializeListOfGroupDatas()
        {
            // Existing Songs starts disabled and Similar Requests starts enabled. The NewRequest
            // group holds the single still-no-match button in the body region, shown only in
            // online mode.
            CreateGroupWithHeader(RequestSong, ExistingSongs, 1, HeaderDisplayGroup.AxisType.VERTICAL, null, 0, false, true, "See More Songs").Enabled = false;
            CreateGroupWithHeader(RequestSong, SimilarExistingRequests, 2, HeaderDisplayGroup.AxisType.VERTICAL, null, 0, false, true, "See More Songs");
            AddCustomDisplayObject(RequestSong, NewRequest, this.StillNoMatchButtonPrefab, 12,  DisplayRegionType.BODY, DisplayGroupInternetMode.ONLINE);
        }

        #region DISPLAY PANEL OVERRIDES

        /// <summary>
	    /// Handles back button action
	    /// </summary>
	    public override void HandleBackButton(bool p_usedBackButton)
        {
            // Resetting to WAITING empties both result groups before the main panel returns to its
            // earlier state and group.
            this.ChangeRequestSongPanelState(PanelState.WAITING);
            GuiManager.Instance.GetPanel<MainPanel>(PanelType.MainPanel).ActiveBottomBar(true);
            this.mainPanel.ChangeDisplayState(this.PreviousMainPanelState, false, this.PreviousGroupID);
        }

        /// <summary>
        /// Every call, whatever the target state, clears and disables both result groups, so any
        /// state change drops shown results. NEWREQUEST leaves the send button's visibility to
        /// StillNoMatchButtonPressed, which activates it right after this call.
        /// </summary>
        private void ChangeRequestSongPanelState(PanelState state)
        {
            // RESET LIST
            this.GetGroupByID(SimilarExistingRequests).ListOfDisplayDatas.Clear();
            this.GetGroupByID(SimilarExistingRequests).Enabled = false;

            this.GetGroupByID(ExistingSongs).ListOfDisplayDatas.Clear();
            this.GetGroupByID(ExistingSongs).Enabled = false;


            this.StateOfPanel = state;
            switch (this.StateOfPanel)
            {
                case PanelState.WAITING:
                    {
                        this.GetGroupByID(NewRequest).Enabled = false;
                        DummyHide.SetActive(false);
                        this.SendRequestButton.gameObject.SetActive(false);
                        break;
                    }

                case PanelState.SEARCHING:
                    {
                        DummyHide.SetActive(false);
                        this.SendRequestButton.gameObject.SetActive(false);
                        break;
                    }

                case PanelState.NEWREQUEST:
                {
                        this.GetGroupByID(NewRequest).Enabled = false;
                        DummyHide.SetActive(true); 
                        break;
                    }
            }

        }
        
        /// <summary>
        /// The handler is removed before it is added, so repeated Show calls attach it once. The
        /// clearing loop starts at index 1, so the song name field keeps its text, which AssignText
        /// may have set. currentGroupID is set to RequestSong only after the list has been shown
        /// and the fields reset.
        /// </summary>
        public override void Show(string stateGroupID = null)
        {
            this.mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
            this.mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying += HandleObjectGenerated;

            this.isDisplaying = true;
            this.currentGroupID = "";
            if (string.IsNullOrEmpty(stateGroupID))
            {
                stateGroupID = this.mainGroupID;
            }

            this.ShowListAsCurrent(stateGroupID, DisplayLoadType.LOAD);

            this.gameObject.SetActive(true);
            this.gameObjectRequestSongPanel.gameObject.SetActive(true);
            // Placing the form first under the header keeps it above the generated list items.
            this.gameObjectRequestSongPanel.gameObject.transform.SetParent(this.mainPanel.currentLayout.displayObjectParentHeader);
            this.gameObjectRequestSongPanel.gameObject.transform.SetAsFirstSibling();

            this.ChangeRequestSongPanelState(PanelState.WAITING);
            for (int i = 1; i < InputFields.Length; i++)
            {
                InputFields[i].text = string.Empty;
            }

            for (int i = 0; i < CancelInputFieldButton.Length; i++)
            {
                CancelInputFieldButton[i].SetActive(false);
            }
            SendRequestButton.interactable = true;
            this.currentGroupID = RequestSong;

            this.ReloadCurrentList(DisplayLoadType.RELOAD);

            this.UpdateMenuPanelHeaderForCurrentGroupDisplay();

            this.mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
            this.mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying += HandleObjectGenerated;
        }

        /// <summary>
        /// Only the NewRequest custom object is touched. Its button is enabled when the trimmed
        /// song name is not empty, and the listener is removed before it is added so regenerating
        /// the same object does not stack click handlers.
        /// </summary>
        protected override void HandleObjectGenerated(DisplayObject display)
        {
            base.HandleObjectGenerated(display);
            if ((display.Data.DisplayType == DisplayObjectType.CUSTOM_OBJECT) && (display.Data.ParentGroup.ID == NewRequest))
            {
                display.GetComponentInChildren<Button>().interactable = GetIfButtonIsInteractableOrNot();
                display.GetComponentInChildren<Button>().onClick.RemoveListener(this.StillNoMatchButtonPressed);
                display.GetComponentInChildren<Button>().onClick.AddListener(this.StillNoMatchButtonPressed);
            }
        }

        /// <summary>
        /// Returns true exactly when the song name field, after RemoveSpaces, still has text.
        /// </summary>
        bool GetIfButtonIsInteractableOrNot()
        {
            string someStr = InputFields[0].text.RemoveSpaces();
            if (string.IsNullOrEmpty(someStr) || someStr.Length <= 0)
            {
                return false;
            }

            return true;
        }


        public override void Hide()
        {
            base.Hide();
            // Stopping by name matches how InputFieldModified starts the coroutine, which Unity
            // requires for string-based stop. This cancels a pending search, and the overlay is
            // hidden in case one was already running.
            StopCoroutine("WaitToSearch");

            MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(mainGroupID, "Searching");

            this.gameObject.SetActive(false);
            this.gameObjectRequestSongPanel.gameObject.SetActive(false);
            this.gameObjectRequestSongPanel.gameObject.transform.SetParent(transform);
            this.gameObjectRequestSongPanel.gameObject.transform.SetAsFirstSibling();

            this.mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
        }

        /// <summary>
        /// Updates the menu panel header for current group display.
        /// </summary>
        public override void UpdateMenuPanelHeaderForCurrentGroupDisplay()
        {
            // After the base update, the form is put back at the top, the back button is enabled,
            // and the heading is set to the NewRequest text.
            base.UpdateMenuPanelHeaderForCurrentGroupDisplay();
            this.gameObjectRequestSongPanel.transform.SetAsFirstSibling();
            GuiManager.Instance.GetPanel<MenuPanel>(PanelType.MenuPanel).EnableBackButton(true);
            GuiManager.Instance.GetPanel<MenuPanel>(PanelType.MenuPanel).AdjustHeading(NewRequest);
        }

        #endregion

        #region EVENT HANDLING

        void IEventListener<OnSendMatchingRequestResults>.HandleEvent(OnSendMatchingRequestResults message)
        {
            // A reply is dropped unless its trimmed search string equals both previousSearch and
            // the current song field. For example, if the user typed "abc" and then "abcd", a late
            // "abc" reply is ignored and the overlay stays until the "abcd" reply arrives.
            if (message.SearchString.RemoveSpaces() != previousSearch.RemoveSpaces() || message.SearchString.RemoveSpaces() != InputFields[0].text.RemoveSpaces()) return;

            if (message.SearchString.RemoveSpaces() == InputFields[0].text.RemoveSpaces())
            {
                switch (message.RequestsType)
                {
                    case MatchingRequestsSearchType.EXISTING:
                        this.SetExistingSongsList(message.Sucess, message.ExistingSongs);
                        break;
                    case MatchingRequestsSearchType.SIMILAR:
                        this.SetRequestEntriesList(message.Sucess, message.SimilarMatchingSongRequests);
                        break;
                }
            }
            // Each accepted reply re-enables the still-no-match group. The overlay is hidden by
            // whichever of the two replies comes first.
            if (this.isDisplaying)
            {
                this.GetGroupByID(NewRequest).Enabled = true;

                this.ReloadCurrentList(DisplayLoadType.RELOAD);
            }

            MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(mainGroupID, "Searching");

        }

        /// <summary>
        /// Keeps at most 30 songs whose lower-cased name contains the lower-cased search text, trimmed
        /// at both ends (RemoveSpaces keeps the spaces inside it). A null list with sucess set to
        /// false is safe, since Count is never read in that case.
        /// </summary>
        public void SetExistingSongsList(bool sucess, List<UserSong> foundedSongsList)
        {
            if (sucess && foundedSongsList.Count > 0)
            {
                var textSearched = InputFields[0].text.ToLower().RemoveSpaces();
                var songs = foundedSongsList.Where(s => s.SongInfo.SongName.ToLower().Contains(textSearched)).Take(30).ToList();
                this.GetGroupByID(ExistingSongs).ListOfDisplayDatas = songs.Cast<IDisplayData>().ToList();
                this.GetGroupByID(ExistingSongs).Enabled = songs.Count > 0;
            }
            else
            {
                this.GetGroupByID(ExistingSongs).Enabled = false;
                this.GetGroupByID(ExistingSongs).ListOfDisplayDatas.Clear();
            }

            // Both branches mark the group DOWNLOADED, replacing the NOT_DOWNLOADING state that
            // DisableAllGroups set before the search.
            this.GetGroupByID(ExistingSongs).DownloadState = DownloadState.DOWNLOADED;

            if (this.isDisplaying)
            {
                this.ReloadCurrentList(DisplayLoadType.RELOAD);
            }
        }

        /// <summary>
        /// Hides the Blocker before anything else; the SONG_REQUEST click action shows it. An empty
        /// or failed reply stores an empty list, so SaveButtonPressed cannot match stale
        /// suggestions. When sucess is false, requestEntries is never read.
        /// </summary>
        public void SetRequestEntriesList(bool sucess, List<SongRequest> requestEntries)
        {
            Blocker.Instance.Hide();
            if (sucess && requestEntries.Count > 0)
            {
                lastMatchingSuggestions = requestEntries;
                this.GetGroupByID(SimilarExistingRequests).ListOfDisplayDatas = requestEntries.Cast<IDisplayData>().ToList();
                this.GetGroupByID(SimilarExistingRequests).Enabled = true;
            }
            else
            {
                this.GetGroupByID(SimilarExistingRequests).ListOfDisplayDatas.Clear();
                lastMatchingSuggestions = new List<SongRequest>();
                this.GetGroupByID(SimilarExistingRequests).Enabled = false;
            }

            this.GetGroupByID(SimilarExistingRequests).DownloadState = DownloadState.DOWNLOADED;

            if (this.isDisplaying)
            {
                this.ReloadCurrentList(DisplayLoadType.RELOAD);
            }
        }

        #endregion

        #region InputFieldKey Handling
        /// <summary>
        /// Null becomes an empty string. Setting the text also runs the character filter attached
        /// in SetupRegexFilters.
        /// </summary>
        public void AssignText(string p_text)
        {
            InputFields[0].text = string.IsNullOrEmpty(p_text) ? string.Empty : p_text;
        }

        /// <summary>
        /// Debounce: every edit restarts the 0.2 second timer, so DoSearch runs only after typing
        /// pauses. Calls are ignored while the object is inactive, since Unity cannot start a
        /// coroutine there.
        /// </summary>
        public void InputFieldModified()
        {
            if (this.gameObject.activeSelf == false) return;

            StopCoroutine("WaitToSearch");
            StartCoroutine("WaitToSearch");
        }

        #endregion

        #region SEARCH

        protected override void SetDisplayObjectClickAction(DisplayObjectData objectData, DisplayGroup groupData = null)
        {
            base.SetDisplayObjectClickAction(objectData, groupData);

            switch (objectData.DisplayType)
            {
                case DisplayObjectType.SONG_REQUEST:
                    // Selecting a listed request hands it to SongSelectionManager and shows the
                    // "Requesting" blocker over the panel.
                    objectData.OnClickAction = () =>
                    {
                        SongSelectionManager.Instance.SelectSongRequest((SongRequest)objectData.ObjectData, null);
                        Blocker.Instance.Show("Requesting", null);
                    };
                    break;
            }
        }

        IEnumerator WaitToSearch()
        {
            yield return new WaitForSeconds(.2f);
            DoSearch();
        }
        /// <summary>
        /// Values sent by the last FireRequests call, compared in DoSearch to avoid posting the
        /// same search twice. Movie and director changes count, even though only the song name is
        /// sent.
        /// </summary>
        string lastDirectorTextSearched = "";
        string lastMovieTextSearched = "";

        string lastSongNameTextSearched = "";

        /// <summary>
        /// Only the trimmed song name is compared with previousSearch, so edits to other fields
        /// alone stop here, including send-button updates in NEWREQUEST state.
        /// </summary>
        void DoSearch()
        {
            if (InputFields[0].text.RemoveSpaces() == previousSearch) return;
            previousSearch = InputFields[0].text.RemoveSpaces();

            for (int i = 0; i < CancelInputFieldButton.Length; i++)
            {
                CancelInputFieldButton[i].SetActive(!string.IsNullOrEmpty(InputFields[i].text));
            }

            string newSongValue = InputFields[0].text.RemoveSpaces();
            string newMovieValue = InputFields[1].text.RemoveSpaces();
            string newDirectorValue = InputFields[2].text.RemoveSpaces();
            
            bool validSongName = !string.IsNullOrEmpty(newSongValue) && newSongValue.Length > 0;

            // The first non-empty song name moves WAITING to SEARCHING. For example, typing "a" in
            // WAITING switches state, clears the groups, shows the overlay and fires, since "a"
            // differs from the empty last values. NEWREQUEST never changes state here.
            if (this.StateOfPanel == PanelState.WAITING && validSongName)
            {
                ChangeRequestSongPanelState(PanelState.SEARCHING);
            }

            switch (this.StateOfPanel)
            {
                case PanelState.SEARCHING:

                    if (validSongName)
                    {
                        MonoBehaviourSingleton<LoadingOverlay>.Instance.Show(mainGroupID, "Searching");
                        DisableAllGroups();
                        // If song, movie and director all equal the last fired values, for example
                        // after CancelButtonPressed clears only the artist field, no request is
                        // posted and the overlay is hidden again at once.
                        if (lastSongNameTextSearched != newSongValue || lastMovieTextSearched != newMovieValue || lastDirectorTextSearched != newDirectorValue)
                        {
                            FireRequests();
                        }
                        else
                        {
                            MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(mainGroupID, "Searching");
                        }
                    }
                    else
                    {
                        // An emptied song name returns to WAITING, which also clears the result
                        // groups.
                        ChangeRequestSongPanelState(PanelState.WAITING);
                        MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(mainGroupID, "Searching");
                    }

                    this.ReloadCurrentList(DisplayLoadType.RELOAD);

                    break;
                case PanelState.NEWREQUEST:
                    // The send button enables only for a trimmed song name longer than three
                    // characters: "abc" stays disabled, while "abcd" enables it.
                    if (!string.IsNullOrEmpty(newSongValue) && newSongValue.Length > 3)
                    {
                        SendRequestButton.interactable = !string.IsNullOrEmpty(newSongValue);
                    }
                    else
                    {
                        SendRequestButton.interactable = false;
                    }
                    break;
            }
        }
        /// <summary>
        /// Records the values being searched, then posts the existing-songs and similar-requests
        /// searches; their replies arrive through HandleEvent.
        /// </summary>
        void FireRequests()
        {
            lastSongNameTextSearched = InputFields[0].text.RemoveSpaces();
            lastMovieTextSearched = InputFields[1].text.RemoveSpaces();
            lastDirectorTextSearched = InputFields[2].text.RemoveSpaces();
            previousSearch = lastSongNameTextSearched;
            FireRequestForSearchExistingsSongs();
            FireRequestForSearchSimilarRequests();
        }
        /// <summary>
        /// Empties both result groups, marks them NOT_DOWNLOADING, and hides all three groups until
        /// replies arrive.
        /// </summary>
        void DisableAllGroups()
        {
            this.GetGroupByID(ExistingSongs).ListOfDisplayDatas.Clear();
            this.GetGroupByID(ExistingSongs).DownloadState = DownloadState.NOT_DOWNLOADING;
            this.GetGroupByID(SimilarExistingRequests).ListOfDisplayDatas.Clear();
            this.GetGroupByID(SimilarExistingRequests).DownloadState = DownloadState.NOT_DOWNLOADING;
            this.GetGroupByID(NewRequest).Enabled = false;

            this.GetGroupByID(ExistingSongs).Enabled = false;
            this.GetGroupByID(SimilarExistingRequests).Enabled = false;
        }

        void FireRequestForSearchExistingsSongs()
        {
            var message = new OnSendSearchingForExistingSongs
            {
                SearchValue = InputFields[0].text.RemoveSpaces(),
            };

            EventBus.Instance.PostEvent(message);
        }

        /// <summary>
        /// Posted only while the panel is displaying, unlike the existing-songs search. The request
        /// asks for at most 30 similar entries.
        /// </summary>
        public void FireRequestForSearchSimilarRequests()
        {
            if (this.isDisplaying)
            {
                EventBus.Instance.PostEvent(new OnSendMatchingRequests
                {
                    SearchValue = InputFields[0].text.RemoveSpaces(),
                    MaxNumberOfList = 30
                });
            }
        }

        #endregion

        #region BUTTON ACTIONS
        /// <summary>
        /// Resetting previousSearch keeps the delayed DoSearch from treating the same song name as
        /// a repeat. The WAITING check runs immediately, before the 0.2 second search, and only
        /// when all seven fields are empty.
        /// </summary>
        public void CancelButtonPressed(int index)
        {
            this.SendRequestButton.interactable = false;
            InputFields[index].text = string.Empty;
            this.previousSearch = string.Empty;
            InputFieldModified();

            bool yesLetter = false;
            for (int i = 0; i < InputFields.Length; i++)
            {
                if (InputFields[i].text != "")
                {
                    yesLetter = true;
                }
            }
            //If we just cancel the current textbox and all the rest are empty just go to waiting to search state
            if (yesLetter == false)
            {
                this.ChangeRequestSongPanelState(PanelState.WAITING);
                this.ReloadCurrentList(DisplayLoadType.RELOAD);
            }
        }

        public void Escape()
        {
            OnBackButtonPressed();
        }

        /// <summary>
        /// Takes the first suggestion not already requested by the current user whose song name
        /// matches exactly, and whose movie, director, artist, lyricist and album are each either
        /// left empty in the form or equal to the suggestion's value. Year is not compared, and
        /// comparisons are case-sensitive. For example, song "abc" with only director "x" matches a
        /// suggestion "abc" by "x" whatever its movie. A match is selected instead of posting a new
        /// request.
        /// </summary>
        public void SaveButtonPressed()
        {
            FillSongRequestEvent();
            bool orginalMatched = false;

            if (lastMatchingSuggestions != null)
            {
                for (int i = 0; i < lastMatchingSuggestions.Count; i++)
                {
                    if (lastMatchingSuggestions[i].CurrentUserRequested == false)
                    {
                        if (onSendSongRequest.SongName == lastMatchingSuggestions[i].SongName)
                        {
                            if (string.IsNullOrEmpty(onSendSongRequest.Movie) || onSendSongRequest.Movie == lastMatchingSuggestions[i].MovieName)
                            {
                                if (string.IsNullOrEmpty(onSendSongRequest.MusicDirector) || onSendSongRequest.MusicDirector == lastMatchingSuggestions[i].MusicDirector)
                                {
                                    if (string.IsNullOrEmpty(onSendSongRequest.MusicDirector) || onSendSongRequest.MusicDirector == lastMatchingSuggestions[i].MusicDirector)
                                    {
                                        if (string.IsNullOrEmpty(onSendSongRequest.SongArtist) || onSendSongRequest.SongArtist == lastMatchingSuggestions[i].SongArtist)
                                        {
                                            if (string.IsNullOrEmpty(onSendSongRequest.Lyricist) || onSendSongRequest.Lyricist == lastMatchingSuggestions[i].Lyricist)
                                            {
                                                if (string.IsNullOrEmpty(onSendSongRequest.Album) || onSendSongRequest.Album == lastMatchingSuggestions[i].Album)
                                                {
                                                    SongSelectionManager.Instance.SelectSongRequest(lastMatchingSuggestions[i], null);
                                                    orginalMatched = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (!orginalMatched)
            {
                EventBus.Instance.PostEvent(onSendSongRequest);
            }

            // After either path, the panel resets to WAITING and leaves through the back-button
            // handling.
            this.ChangeRequestSongPanelState(PanelState.WAITING);

            this.ReloadCurrentList(DisplayLoadType.RELOAD);

            OnBackButtonPressed();
        }

        /// <summary>
        /// Copies all seven trimmed fields into the reused event, replacing what the previous save
        /// stored.
        /// </summary>
        void FillSongRequestEvent()
        {
            onSendSongRequest.SongName = InputFields[0].text.RemoveSpaces();
            onSendSongRequest.Movie = InputFields[1].text.RemoveSpaces();
            onSendSongRequest.MusicDirector = InputFields[2].text.RemoveSpaces();
            onSendSongRequest.SongArtist = InputFields[3].text.RemoveSpaces();
            onSendSongRequest.Lyricist = InputFields[4].text.RemoveSpaces();
            onSendSongRequest.Year = InputFields[5].text.RemoveSpaces();
            onSendSongRequest.Album = InputFields[6].text.RemoveSpaces();
        }

        /// <summary>
        /// Switching to NEWREQUEST clears the result groups and shows DummyHide. The send button
        /// becomes visible but keeps its current interactable state: Show sets it to true and
        /// CancelButtonPressed to false.
        /// </summary>
        public void StillNoMatchButtonPressed()
        {
            this.ChangeRequestSongPanelState(PanelState.NEWREQUEST);
            this.ReloadCurrentList(DisplayLoadType.RELOAD);
            this.SendRequestButton.gameObject.SetActive(true);
        }

        #endregion

        #region OVERRIDES OF DISPLAY PANEL

        /// <summary>
        /// While displayed, any status change, whether the connection came up or went down, leaves
        /// for the previous main panel state.
        /// </summary>
        public override void HandleChangedInternetStatus(bool internetIsUp, bool reload)
        {
            if (this.isDisplaying)
            {
                GuiManager.Instance.GetPanel<MainPanel>(PanelType.MainPanel).ActiveBottomBar(true);
                mainPanel.ChangeDisplayState(this.PreviousMainPanelState, false, this.PreviousGroupID);
            }
        }

        #endregion

        /// <summary>
        /// WAITING means no song name yet, SEARCHING shows search results, and NEWREQUEST shows the
        /// form for sending a new request.
        /// </summary>
        public enum PanelState
        {
            WAITING,

            SEARCHING,

            NEWREQUEST
        }
    }
}
