/*
 * Runs the search tab of a display list. Typing is debounced by 0.2 s, then a search request is
 * posted on the event bus. Only results whose trimmed search string still matches the current
 * input are accepted. Results fill one group per WorldSearchSubCategories value plus an Albums
 * group, and each group is shown only while its language-filtered list has entries. A request-song
 * button group is enabled only after results arrive while online. Language choices live in a
 * case-insensitive dictionary, saved to PlayerPreferencesManager.DefaultLanguage as a comma-joined
 * lowercase list, and pushed to every result group as a filter. Several helpers return whether any
 * group's visibility changed, so callers reload the list only then. Setup must run before anything
 * else, since it creates the groups the other methods look up by ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using E = briraTix.Dalnodex.Events;
using EM = briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using static briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine.EventSystems;

namespace briraTix.Dalnodex.Ui
{
    public class SearchDisplayPanel : DisplayPanel
    {
        /// <summary>
        /// NoRequestMade covers an empty or reset input, Searching the debounce, and Results a
        /// matching response. UpdateRequestButtonState enables the request button only in Results.
        /// </summary>
        private enum SearchState
        {
            NoRequestMade,
            Searching,
            Results
        }

        /// <summary>
        /// Used as the ID of the group holding the request-song button. Both
        /// UpdateRequestButtonState and HandleObjectGenerated find it by this string.
        /// </summary>
        private const string RequestButton                   = "RequestButton";
        private const string SearchList                      = "Search";
        private const string SongNames                       = "Song Names";
        private const string MovieNames                      = "Movie Names";
        private const string MusicDirectors                  = "Music Directors";
        private const string Artists                         = "Artists";
        /// <summary>
        /// UpdateLanguagesList always adds this entry as selected. While it is selected, the group
        /// filter holds only this entry and the other selections are ignored.
        /// </summary>
        private const string DefaultSearchLanguage           = "All";
        private const string SearchNoInternetReference       = "No Internet";
        private const string SearchHeaderReference           = "Search Header";
        private const string SearchBody                      = "Search Body";
        private const string Albums                          = "Albums";
        /// <summary>
        /// The last posted search after RemoveSpaces. It decides whether new input needs a search
        /// and whether incoming results are still current.
        /// </summary>
        private       string              previousSearch         = string.Empty;
        private       string              languagesToSearchText  = "All languages";
        /// <summary>
        /// Holds the lowercased keys of the selected dictionary entries, rebuilt by
        /// ChangeLanguageTexts.
        /// </summary>
        private       List<string>        listOfSelectedLanguages = new List<string>();
        /// <summary>
        /// The comparer ignores case, so a saved "english" finds the key "English". For the same
        /// reason, a list entry that differs from "All" only by case makes Add throw.
        /// </summary>
        private       Dictionary<string, bool> dictOfLanguages       = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        [SerializeField] private CustomInputField  SearchInputField;
        [SerializeField] private CustomDisplay     CancelButtonGO;
        [SerializeField] private CustomDisplay     RequestButtonPrefab;
        [SerializeField] private CustomDisplay     SearchFieldGO;
        [SerializeField] private CustomDisplay     SearchBodyGO;
        [SerializeField] private Button            SelectLanguagesButton;
        [SerializeField] private Text              SelectedLanguagesText;

        private SearchState currentSearchState;
        /// <summary>
        /// True only during the 0.2 s debounce wait. Results that arrive in that window are
        /// discarded.
        /// </summary>
        private bool        isGoingToSearch                     = false;
        /// <summary>
        /// Reset on each list change, so the request button's animation plays at most once per list
        /// load.
        /// </summary>
        private bool        hasToPlayButtonAnimation            = true;

        /// <summary>
        /// Groups are created before anything else so that GetGroupByID calls in later steps find
        /// them.
        /// </summary>
        public override void Setup(MainPanel mainPanel)
        {
            base.Setup(mainPanel);

            mainGroupID = SearchList;
            currentGroupID = mainGroupID;
            InitializeListOfGroups();
            InitializeLanguages();
            currentSearchState = SearchState.NoRequestMade;
        }

        protected override void InitializeListOfGroups()
        {
            base.InitializeListOfGroups();

            // The request button group starts disabled. Only UpdateRequestButtonState turns it on
            // or off after this point.
            AddCustomDisplayObject    (SearchList,
                              RequestButton,
                              RequestButtonPrefab,
                              int.MaxValue,
                              DisplayRegionType.BODY,
                              DisplayGroupInternetMode.ONLINE).Enabled = false;
            AddCustomDisplayObject    (SearchList,
                              SearchNoInternetReference,
                              mainPanel.currentLayout.noConnection,
                              0,
                              DisplayRegionType.HEADER,
                              DisplayGroupInternetMode.OFFLINE);
            AddCustomDisplayObject    (SearchList,
                              SearchHeaderReference,
                              SearchFieldGO,
                              0,
                              DisplayRegionType.HEADER,
                              DisplayGroupInternetMode.ONLINE).DoesntReloadGroup = true;
            AddCustomDisplayObject(SearchList,
                              SearchBody,
                              SearchBodyGO,
                              0,
                              DisplayRegionType.HEADER,
                              DisplayGroupInternetMode.ONLINE).DoesntReloadGroup = true;
            InitializeWorldSubSearchCategories();
        }

        private void InitializeWorldSubSearchCategories()
        {
            // Group IDs come from Enum.GetName with the loop index as the value, while the switch
            // reads the value by position. The two agree only if the enum's values run 0, 1, 2… in
            // order.
            for (int i = 0; i < System.Enum.GetValues(typeof(WorldSearchSubCategories)).Length; i++)
            {
                HeaderDisplayGroup headerDisplayGroup = CreateGroupWithHeader(SearchList,
                                                               System.Enum.GetName(typeof(WorldSearchSubCategories), i),
                                                               i,
                                                               HeaderDisplayGroup.AxisType.VERTICAL,
                                                               null,
                                                               3,
                                                               false,
                                                               true,
                                                               "See More Songs");
                // Each group starts hidden. It gets data through
                // HandleFinishedDownloadingGroupData and is shown by
                // CheckWorldSearchSubCategoriesGroupElementsFilteredList when its filtered list is
                // non-empty.
                headerDisplayGroup.DownloadState = DownloadState.DOWNLOADED;
                headerDisplayGroup.Enabled = false;

                switch ((WorldSearchSubCategories)System.Enum.GetValues(typeof(WorldSearchSubCategories)).GetValue(i))
                {
                case WorldSearchSubCategories.SongName:
                    headerDisplayGroup.HeaderTittle = SongNames;
                    break;
                case WorldSearchSubCategories.MovieNames:
                    headerDisplayGroup.HeaderTittle = MovieNames;
                    break;
                case WorldSearchSubCategories.MusicDirectors:
                    headerDisplayGroup.HeaderTittle = MusicDirectors;
                    break;
                case WorldSearchSubCategories.Artist:
                    headerDisplayGroup.HeaderTittle = Artists;
                    break;
                }
            }
            HeaderDisplayGroup albumsDisplayGroup = CreateGroupWithHeader(SearchList,
                                                               Albums,
                                                               6,
                                                               HeaderDisplayGroup.AxisType.VERTICAL,
                                                               null,
                                                               3,
                                                               false,
                                                               true,
                                                               "See More Songs");
            albumsDisplayGroup.DownloadState = DownloadState.DOWNLOADED;
            albumsDisplayGroup.Enabled = false;
        }

        private void InitializeLanguages()
        {
            SelectLanguagesButton.onClick.AddListener(OpenLanguagesPopup);
            listOfSelectedLanguages = new List<string>();
        }

        /// <summary>
        /// Refreshes the cancel button, label and request button from the current input before
        /// base.Show builds the list.
        /// </summary>
        public override void Show(string stateGroupID = null)
        {
            CancelButtonGO.gameObject.SetActive(!string.IsNullOrEmpty(SearchInputField.text));
            UpdateSearchLanguagesText();
            UpdateRequestButtonState();
            // Unsubscribing first means repeated Show calls never attach HandleObjectGenerated
            // twice.
            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying += HandleObjectGenerated;
            base.Show(stateGroupID);
            SearchInputField.ActivateInputField();
        }

        public override void Hide()
        {
            base.Hide();
            // Detached on hide, so the request button is not wired while another panel is
            // displaying objects.
            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
            MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(mainGroupID, "Searching");
        }

        public override void HandleBackButton(bool p_usedBackButton)
        {
            MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(mainGroupID, "Searching");

            // Back while typing clears the input and drops focus instead of leaving the panel.
            if (SearchInputField.isFocused)
            {
                SearchInputField.text = string.Empty;
                EventSystem.current.SetSelectedGameObject(null);
            }
            else
            {
                base.HandleBackButton(p_usedBackButton);
            }
        }

        /// <summary>
        /// Any connectivity change resets the search completely and reloads unconditionally,
        /// because online and offline objects differ.
        /// </summary>
        public override void HandleChangedInternetStatus(bool internetIsUp, bool reload)
        {
            base.HandleChangedInternetStatus(internetIsUp, reload);

            StopSearchButtonClick();
            UpdateRequestButtonState();
            ClearWorldSearchSubCategoriesGroupDatas();
            ReloadCurrentList(DisplayLoadType.RELOAD);
        }

        public override void HandleReceiveDisplayObjectDatas(OnSendDisplayResults message)
        {
            // Results are dropped unless three things hold: their trimmed string equals both the
            // last posted search and the current input, the type is World, and no debounce is
            // pending. For example, if "ab" was posted and the user has since typed "abc", the
            // "ab" response is ignored.
            if (message.SearchString.RemoveSpaces() != previousSearch.RemoveSpaces() || message.SearchString.RemoveSpaces() != SearchInputField.text.RemoveSpaces() || message.SearchType != SearchTypes.World || isGoingToSearch)
            {
                return;
            }
            else
            {
                if( (message.SearchType == SearchTypes.World && message.FoundString) 
                    || (message.SearchType == SearchTypes.WorldSearchRequests 
                            && message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.SONG_REQUEST)))
                {
                    AudioManager.PlaySFX(Sounds.ResultsReady);
                }

                // The state is set to Results first so that UpdateRequestButtonState can enable
                // the button. Old groups are emptied before refilling so earlier results do not
                // mix in.
                currentSearchState = SearchState.Results;
                UpdateSearchLanguagesText();
                UpdateRequestButtonState();
                ClearWorldSearchSubCategoriesGroupDatas();
                foreach (var item in message.DictListsSearchedSongs)
                {
                    // The enum key's name matches the group ID created from Enum.GetName in
                    // InitializeWorldSubSearchCategories.
                    string key = item.Key.ToString();

                    HandleFinishedDownloadingGroupData(key, item.Value.Cast<IDisplayData>().ToList());
                }

                if(message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.ALBUM_INFO))
                {
                    HandleFinishedDownloadingGroupData(Albums, message.DictOfDisplayDatas[DisplayObjectType.ALBUM_INFO].Cast<IDisplayData>().ToList());
                }
                
                // Visibility is recomputed from the new data and the active language filter before
                // the reload, so empty groups stay hidden.
                CheckWorldSearchSubCategoriesGroupElementsFilteredList();
                base.ReloadCurrentList(DisplayLoadType.RELOAD);
                MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(mainGroupID, "Searching");
            }
        }

        /// <summary>
        /// Each list change rearms the one-shot request button animation.
        /// </summary>
        protected override void HandleCurrentListChanged(DisplayLoadType loadType = DisplayLoadType.LOAD)
        {
            base.HandleCurrentListChanged(loadType);
            hasToPlayButtonAnimation = true;
        }

        #region " Searching Methods "

        /// <summary>
        /// The overlay is shown as soon as a search is needed, not after the debounce.
        /// </summary>
        public void SearchInputUpdated()
        {
            CancelButtonGO.gameObject.SetActive(!string.IsNullOrEmpty(SearchInputField.text));
            if (CheckIfNeedsToSearch())
            {
                MonoBehaviourSingleton<LoadingOverlay>.Instance.Show(mainGroupID, "Searching");
                // A coroutine started by name can only be stopped by name. Restarting it on each
                // accepted change means only the last change within 0.2 s leads to a search.
                StopCoroutine("WaitToSearch");
                StartCoroutine("WaitToSearch");
            }
        }

        private IEnumerator WaitToSearch ()
        {
            isGoingToSearch = true;
            currentSearchState = SearchState.Searching;
            
            if(UpdateRequestButtonState())
            {
                ReloadCurrentList(DisplayLoadType.RELOAD);
            }
            
            yield return new WaitForSeconds(0.2f);
            isGoingToSearch = false;
            // Searches when the input is non-empty or differs from the last posted search.
            if (!string.IsNullOrEmpty(SearchInputField.text) || SearchInputField.text.RemoveSpaces() != previousSearch)
            {
                DoSearch(false);
            }
        }

        private bool CheckIfNeedsToSearch()
        {
            // When input is emptied or has changed, stale results are hidden at once, before the
            // debounce. The list is reloaded only if that changed visible state.
            if(string.IsNullOrEmpty(SearchInputField.text.RemoveSpaces()) || SearchInputField.text.RemoveSpaces() != previousSearch){
                bool requestGroupStateChanged = UpdateRequestButtonState();
                bool clearWorldSearchSubGroups = ClearWorldSearchSubCategoriesGroupDatas();
                if(requestGroupStateChanged || clearWorldSearchSubGroups)
                {
                    ReloadCurrentList(DisplayLoadType.RELOAD);
                }
            }
            // Empty input resets everything and cancels the search. Input equal to the last posted
            // search, for example "ab" again after "ab", needs no new request.
            if (string.IsNullOrEmpty(SearchInputField.text.RemoveSpaces()))
            {
                StopSearchButtonClick();
                return false;
            }
            else if (SearchInputField.text.RemoveSpaces() == previousSearch)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resets the input, last search and state, then hides the button and results. While
        /// MainPanel.Exitting is true, only the overlay and label are updated.
        /// </summary>
        public void StopSearchButtonClick()
        {
            MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(mainGroupID, "Searching");
            UpdateSearchLanguagesText();

            if (MainPanel.Exitting == false)
            {
                SearchInputField.text = string.Empty;
                previousSearch = string.Empty;
                CancelButtonGO.gameObject.SetActive(false);
                currentSearchState = SearchState.NoRequestMade;
                bool requestGroupStateChanged = UpdateRequestButtonState();
                bool clearWorldSearchSubGroups = ClearWorldSearchSubCategoriesGroupDatas();
                if(requestGroupStateChanged || clearWorldSearchSubGroups)
                {
                    ReloadCurrentList(DisplayLoadType.RELOAD);
                }
            }
        }

        private void DoSearch(bool p_finishedTyping)
        {
            // Stored trimmed; every comparison against it also trims, so " ab " and "ab" count as
            // the same search.
            previousSearch = SearchInputField.text.RemoveSpaces();
            
            // At this point the state is Searching, so this hides the request button if it was
            // shown.
            if(UpdateRequestButtonState())
            {
                ReloadCurrentList(DisplayLoadType.RELOAD);
            }

            // The response returns through HandleReceiveDisplayObjectDatas, which compares it
            // against previousSearch set above.
            OnSendSearchRequest message = new OnSendSearchRequest { SearchValue = SearchInputField.text.RemoveSpaces() };
            E.EventBus.Instance.PostEvent(message);
        }

        #endregion

        #region " Language Methods "
        /// <summary>
        /// Rebuilds the dictionary with "All" selected, then marks each language saved in
        /// preferences. Add throws if the list repeats a key.
        /// </summary>
        public void UpdateLanguagesList(List<string> listOfLanguages)
        {
            dictOfLanguages.Clear();
            dictOfLanguages.Add(DefaultSearchLanguage, true);
            listOfLanguages.ForEach(language =>
            {
                dictOfLanguages.Add(language, false);
            });
            // Saved names that are not in the new list are skipped.
            string[] selectedLangs = PlayerPreferencesManager.DefaultLanguage.Split(',');
            for (int i = 0; i < selectedLangs.Length; i++)
            {
                if (dictOfLanguages.ContainsKey(selectedLangs[i]))
                {
                    // Because of the case-insensitive comparer, the title-cased key updates the
                    // existing entry and keeps that entry's original spelling.
                    dictOfLanguages[CultureInfo.InvariantCulture.TextInfo.ToTitleCase(selectedLangs[i])] = true;
                }
            }
            ChangeLanguageTexts();
            UpdateSearchLanguagesText();
        }

        /// <summary>
        /// The popup gets the current dictionary and reports the new selection to
        /// HandleReceivedCurrentSelectedLanguages.
        /// </summary>
        private void OpenLanguagesPopup()
        {
            MonoBehaviourSingleton<GuiManager>.Instance.ShowLanguagePopup(dictOfLanguages, HandleReceivedCurrentSelectedLanguages);
        }

        /// <summary>
        /// Replaces the dictionary with the one the popup passes back.
        /// </summary>
        private void HandleReceivedCurrentSelectedLanguages(Dictionary<string, bool> dictOfSelectedLanguages)
        {
            dictOfLanguages = dictOfSelectedLanguages;
            ChangeLanguageTexts();
            UpdateSearchLanguagesText();
        }
        
        private void ChangeLanguageTexts()
        {
            // For example, {All: true, English: true} becomes ["all", "english"] and is saved as
            // "all,english". Because "all" is present, the filter is {"All"}.
            listOfSelectedLanguages = dictOfLanguages.Where(s => s.Value).Select(s => s.Key.ToLower()).ToList(); ;
            PlayerPreferencesManager.DefaultLanguage = string.Join(",", listOfSelectedLanguages.ToArray());
            // With {All: false, English: true, French: true}, the filter is ["english", "french"]
            // and the label text is "english, french".
            if (listOfSelectedLanguages.Contains(DefaultSearchLanguage.ToLower()))
            {
                SetLanguagesEnabled(new string[] { DefaultSearchLanguage });
                languagesToSearchText = "All languages";
            }
            else
            {
                List<string> tempListOfStrings = new List<string>();
                SetLanguagesEnabled(listOfSelectedLanguages.ToArray());
                tempListOfStrings.AddRange(listOfSelectedLanguages.ToArray());
                languagesToSearchText = string.Join(", ", tempListOfStrings.ToArray());
            }
        }

        private void UpdateSearchLanguagesText()
        {
            // With input, this shows "Results for english, french". Without input, it shows the
            // title-cased form, such as "English, French" or "All Languages".
            if (!string.IsNullOrEmpty(SearchInputField.text))
            {
                SelectedLanguagesText.text = "Results for " + languagesToSearchText;
            }
            else
            {
                SelectedLanguagesText.text = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(languagesToSearchText);
            }
        }

        private void SetLanguagesEnabled(string[] whichLanguagesSelected)
        {
            // The groups take the filter whether or not the panel is shown; the list is reloaded
            // only while it is.
            for (int i = 0; i < System.Enum.GetValues(typeof(WorldSearchSubCategories)).Length; i++)
            {
                string GroupID = System.Enum.GetName(typeof(WorldSearchSubCategories), i);
                DisplayGroup GroupToChange = GetGroupByID(GroupID);

                GroupToChange.LanguagesToDisplay = whichLanguagesSelected;
            }

            DisplayGroup AlbumsGroup = GetGroupByID(Albums);

            AlbumsGroup.LanguagesToDisplay = whichLanguagesSelected;

            // Visibility is recomputed before the reload, so groups that the new filter empties
            // become hidden.
            CheckWorldSearchSubCategoriesGroupElementsFilteredList();
            ReloadCurrentList(DisplayLoadType.RELOAD);
        }

        #endregion

        protected override void HandleObjectGenerated(DisplayObject display)
        {
            base.HandleObjectGenerated(display);
            if (display.Data.DisplayType == DisplayObjectType.CUSTOM_OBJECT && display.Data.ParentGroup.ID == RequestButton)
            {
                // Clearing first leaves exactly one ChangeToRequestSongPanel handler, even if the
                // same object is generated again.
                display.GetComponentInChildren<Button>(true).onClick.RemoveAllListeners();
                display.GetComponentInChildren<Button>(true).onClick.AddListener(ChangeToRequestSongPanel) ;
                // The animation plays only for the first request button generated after a list
                // change, and only while results are shown online.
                if (hasToPlayButtonAnimation && currentSearchState == SearchState.Results && MonoBehaviourSingleton<GuiManager>.Instance.IsInternetUp)
                {
                    hasToPlayButtonAnimation = false;
                    display.GetComponent<RequestSongButton>().ResetAnimation();
                }
            }
        }

        /// <summary>
        /// Clears the request text and passes the current group and main state, so the request
        /// panel knows what to return to.
        /// </summary>
        private void ChangeToRequestSongPanel()
        {
            RequestSongPanel requestSongPanel = mainPanel.GetDisplay(MainPanel.MainPanelState.RequestSong) as RequestSongPanel;
            requestSongPanel.AssignText(string.Empty);
            requestSongPanel.PreviousGroupID = currentGroupID;
            requestSongPanel.PreviousMainPanelState = mainPanel.GetCurrentState();
            mainPanel.ChangeDisplayState(MainPanel.MainPanelState.RequestSong, false, null);
        }

        private bool UpdateRequestButtonState()
        {
            DisplayGroup RequestsSongsGroupButton = GetGroupByID(RequestButton);
            bool stateWasEnabled = RequestsSongsGroupButton.Enabled;
            RequestsSongsGroupButton.Enabled = currentSearchState == SearchState.Results && MonoBehaviourSingleton<GuiManager>.Instance.IsInternetUp;
            // Returns true only when Enabled flips. For example, it returns true when the button
            // was off, the state is Results and the internet is up. Callers use this to reload
            // only on a real change.
            return !(stateWasEnabled == RequestsSongsGroupButton.Enabled);
        }
        
        /// <summary>
        /// Each group is enabled exactly when its list, filtered by language with an empty search
        /// term, has at least one item. The method returns whether any group toggled.
        /// </summary>
        private bool CheckWorldSearchSubCategoriesGroupElementsFilteredList()
        {
            bool groupRequiresRefresh = false;
            for (int i = 0; i < System.Enum.GetValues(typeof(WorldSearchSubCategories)).Length; i++)
            {
                string GroupID = System.Enum.GetName(typeof(WorldSearchSubCategories), i);
                DisplayGroup GroupToCheck = GetGroupByID(GroupID);

                bool wasEnabled = GroupToCheck.Enabled;
                // Passing String.Empty leaves the language filter as the only thing that narrows
                // the list.
                GroupToCheck.Enabled = GroupToCheck.GetFilteredListOfDatasByLanguageAndSearchTerm(String.Empty).Count > 0;

                if(wasEnabled != GroupToCheck.Enabled)
                {
                    groupRequiresRefresh = true;
                }
            }

            DisplayGroup AlbumsGroup = GetGroupByID(Albums);

            bool wasAlbumsEnabled = AlbumsGroup.Enabled;
            AlbumsGroup.Enabled = AlbumsGroup.GetFilteredListOfDatasByLanguageAndSearchTerm(String.Empty).Count > 0;
            if(wasAlbumsEnabled != AlbumsGroup.Enabled)
            {
                groupRequiresRefresh = true;
            }

            return groupRequiresRefresh;
        }
        
        /// <summary>
        /// Empties and hides every result group. It reports a refresh when any group had data or
        /// was visible.
        /// </summary>
        private bool ClearWorldSearchSubCategoriesGroupDatas()
        {
            bool groupRequiresRefresh = false;
            for (int i = 0; i < System.Enum.GetValues(typeof(WorldSearchSubCategories)).Length; i++)
            {
                string GroupID = System.Enum.GetName(typeof(WorldSearchSubCategories), i);
                DisplayGroup GroupToClear = GetGroupByID(GroupID);

                if(GroupToClear.ListOfDisplayDatas.Count > 0 || GroupToClear.Enabled)
                {
                    groupRequiresRefresh = true;
                }
                // A fresh list is assigned instead of clearing the old one in place.
                GroupToClear.ListOfDisplayDatas = new List<IDisplayData>();
                GroupToClear.Enabled = false;
            }

            DisplayGroup AlbumsGroup = GetGroupByID(Albums);

            if(AlbumsGroup.ListOfDisplayDatas.Count > 0 || AlbumsGroup.Enabled)
            {
                groupRequiresRefresh = true;
            }

            AlbumsGroup.ListOfDisplayDatas = new List<IDisplayData>();
            AlbumsGroup.Enabled = false;
            return groupRequiresRefresh;
        }

        /// <summary>
        /// Clears the input, last search, inherited search term and state before base logout
        /// handling.
        /// </summary>
        public override void HandleLogout()
        {
            SearchInputField.text = string.Empty;
            previousSearch = string.Empty;
            searchTerm = string.Empty;
            currentSearchState = SearchState.NoRequestMade;
            base.HandleLogout();
        }
    }
}
