/*
 * Turns search, listing and download requests into asynchronous server calls through data-access
 * singletons, and reports each outcome by posting an event instead of returning a value. Most list
 * queries share one path: the server callback swaps a null list for an empty one and hands it to
 * SendDisplayResults. That helper posts an OnSendDisplayResults keyed by search type and display
 * object type, and posts nothing when the call failed. Free-text searches and request matching
 * build their events directly, so their failures still post an event. Song download chains a URL
 * lookup, an optional file download and a saved local path, while switching between the blocker
 * and the progress panel.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Enum;
using static briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using UnityEngine;

namespace briraTix.Dalnodex.Internal
{
    /// <summary>
    /// Responsible for anything search related.
    /// </summary>
    public class SearchController : BaseController
    {
        /// <summary>
        /// Requests a MIDI file and downloads it to local.
        /// </summary>
        /// <param name="p_userProfile">P_user profile.</param>
        /// <param name="p_userSong">User song to be downloaded.</param>
        public void RequestTabFromServer(UserProfile p_userProfile, UserSong p_userSong)
        {
            // The blocker is shown before the URL lookup and hidden in the completion callback.
            // Every branch of StartSongDownload invokes that callback, and this method always
            // passes one.
            Blocker.Instance.Show("Loading", null);
            StartSongDownload(p_userProfile, p_userSong, (completed, MidiFilePathEncrypted, MidiFilePathDecrypted) => {
                Blocker.Instance.Hide();
                // Only the decrypted path travels in the event. When the song was already on disk,
                // StartSongDownload reports a null decrypted path, so listeners get null here even
                // when Success is true.
                PostEvent(new OnSendTabFromServerFinished() {Success = completed, UserSong = p_userSong, DecryptedMidiFilePath = MidiFilePathDecrypted });

            });
        }

        /// <summary>
        /// The callback receives (success, encrypted path, decrypted path) and is optional. When it
        /// is null, the blocker is not shown again after a download, and callers learn nothing
        /// about the outcome except through the saved LocalFilePath.
        /// </summary>
        public void StartSongDownload(UserProfile p_userProfile, UserSong p_userSong,System.Action<bool,string,string> p_onTabPurchaseComplete = null )
        {
            // The URL lookup runs before the local-file check, so a server call happens even for a
            // song already on disk. An error from that lookup fails the whole call with (false,
            // null, null), even if a local copy exists.
            DataManager.Instance.GetMidiURL(p_userProfile, p_userSong, (Error, URL, transactionTime) => {

                if (Error == DisplayableMessage.None)
                {
                    // A song counts as downloaded only when its stored path is set and the file
                    // still exists. A stored path to a deleted file leads to a fresh download.
                    if (string.IsNullOrEmpty(p_userSong.LocalFilePath) || !File.Exists(p_userSong.LocalFilePath))
                    {
                        // The blocker is hidden so the progress panel takes its place while the
                        // download runs. The panel's progress is reset to 0 before any progress
                        // arrives.
                        Blocker.Instance.Hide();
                        ModalProgressPanel.Show("Downloading Song", "Please wait a moment...");
                        ModalProgressPanel.SetProgress(0);
                        // The result is a DisplayableMessage plus two paths. SetProgress is passed
                        // as the progress callback, so the panel follows the download.
                        DataManager.Instance.DownloadMnkFile(URL, (downloadMIDIsuccess, MIDI_Path_Encrypted , MIDI_Path_Decrypted)
                            =>
                        {
                            ModalProgressPanel.Hide();
                            // The blocker is shown again once the panel closes, for a completion
                            // callback to hide on success, as RequestTabFromServer does.
                            if (p_onTabPurchaseComplete != null)
                            {
                                Blocker.Instance.Show(null, null);
                            }
                            // DisplayableMessage.None means no error here, as it does for the URL
                            // lookup above.
                            if (downloadMIDIsuccess == DisplayableMessage.None)
                            {
                                // Only the encrypted path is stored and saved. A later call
                                // therefore finds this file at the existence check and returns
                                // through the local branch, with a null decrypted path.
                                p_userSong.LocalFilePath = MIDI_Path_Encrypted;
                                DataManager.Instance.SaveFilePath(p_userSong);
                                p_onTabPurchaseComplete?.Invoke(true,MIDI_Path_Encrypted,MIDI_Path_Decrypted);
                            }
                            else
                            {
                                // On failure, the blocker that was shown again after the panel
                                // closed is hidden here. On success, hiding it is left to the
                                // completion callback.
                                p_onTabPurchaseComplete?.Invoke(false,null,null);
                                Blocker.Instance.Hide();
                            }
                        }, ModalProgressPanel.SetProgress);
                    }
                    else
                    {
                        // This branch neither shows nor hides the blocker or the panel, and it
                        // reports only the stored path.
                        p_onTabPurchaseComplete?.Invoke(true, p_userSong.LocalFilePath,null);
                    }
                }
                else
                {
                    // A URL lookup error never reaches the panel, so only the caller's blocker, if
                    // any, is on screen.
                    p_onTabPurchaseComplete?.Invoke(false,null,null);
                }
            });
        }

        /// <summary>
        /// Searches for tab on server.
        /// </summary>
        /// <param name="p_userProfile">P_user profile.</param>
        /// <param name="p_searchString">P_search string.</param>
        public void SearchForTabOnServer(UserProfile p_userProfile, string p_searchString)
        {
            // The filter keys "user" and "searchString" are the same in both free-text searches in
            // this class, and both pass them to CategorySearch.
            Dictionary<string, object> searchFilters = new Dictionary<string, object>()
            {
                { "user", p_userProfile },
                { "searchString", p_searchString },
            };

            // A successful reply gives songs grouped by world-search subcategory plus a separate
            // album list.
            Action<Dictionary<WorldSearchSubCategories, List<UserSong>>, List<AlbumInfo>> CallbackSuccess = (p_responseDictionary, albums) =>
            {
                var searchDisplayDataToSend = new OnSendDisplayResults();
                searchDisplayDataToSend.SearchType = SearchTypes.World;
                searchDisplayDataToSend.SearchString = p_searchString;
                // FoundString is set to true on every successful reply, even when every list is
                // empty. It therefore separates success from failure rather than telling whether
                // anything matched.
                searchDisplayDataToSend.FoundString = true;
                searchDisplayDataToSend.DictOfDisplayDatas = new Dictionary<DisplayObjectType, List<object>>();
                // Songs go into DictListsSearchedSongs, while DictOfDisplayDatas carries only the
                // albums.
                searchDisplayDataToSend.DictListsSearchedSongs = p_responseDictionary;

                // The ALBUM_INFO key is added only when at least one album came back. With zero
                // albums, DictOfDisplayDatas stays empty, so listeners must check for the key.
                if (albums.Count > 0)
                {
                    // Each album is cast to object to fit the List<object> that the display
                    // dictionary holds.
                    searchDisplayDataToSend.DictOfDisplayDatas.Add(DisplayObjectType.ALBUM_INFO, albums.Select(s => (object) s).ToList());
                }

                PostEvent(searchDisplayDataToSend);
            };

            // The failure flag is ignored. The event keeps the success shape, with FoundString
            // false and empty dictionaries, so listeners read both cases without null checks.
            Action<bool> CallbackFailed = (torF) =>
            {
                var searchDisplayDataToSend = new OnSendDisplayResults();
                searchDisplayDataToSend.SearchType = SearchTypes.World;
                searchDisplayDataToSend.SearchString = p_searchString;
                searchDisplayDataToSend.FoundString = false;
                searchDisplayDataToSend.DictOfDisplayDatas = new Dictionary<DisplayObjectType, List<object>>();
                searchDisplayDataToSend.DictListsSearchedSongs = new Dictionary<WorldSearchSubCategories, List<UserSong>>();

                PostEvent(searchDisplayDataToSend);
            };

            // The second argument is passed as null. Exactly one of the two callbacks posts, so
            // each search yields one OnSendDisplayResults.
            UserSongFC.Instance.CategorySearch(searchFilters, null, CallbackSuccess, CallbackFailed);
        }

        /// <summary>
        /// Runs the same category search as SearchForTabOnServer, but reduces the reply to a flat
        /// song list and posts it as a matching-request result.
        /// </summary>
        public void SearchForExistingSongsOnServer(UserProfile p_userProfile, string p_searchString)
        {
            Dictionary<string, object> searchFilters = new Dictionary<string, object>()
            {
                { "user", p_userProfile },
                { "searchString", p_searchString },
            };

            Action<Dictionary<WorldSearchSubCategories, List<UserSong>>, List<AlbumInfo>> CallbackSuccess = (p_responseDictionary, albums) =>
            {
                var p_existingSongs = new List<UserSong>();

                foreach (KeyValuePair<WorldSearchSubCategories, List<UserSong>> WorldSong in p_responseDictionary)
                {
                    // Only the SongName subcategory counts as existing songs. Other subcategories and
                    // the albums list are dropped.
                    if (WorldSong.Key == WorldSearchSubCategories.SongName)
                    {
                        // Songs are appended in dictionary order. For example, a reply with two
                        // songs under SongName and three under another subcategory gives
                        // ExistingSongs of two.
                        p_existingSongs.AddRange(WorldSong.Value);
                    }
                }

                // EXISTING separates this result from the SIMILAR results that
                // SearchMatchingRequests posts with the same event type.
                var sendMatchingRequestResults = new OnSendMatchingRequestResults()
                {
                    SearchString = p_searchString,
                    ExistingSongs = p_existingSongs,
                    RequestsType = MatchingRequestsSearchType.EXISTING,
                    Sucess = true
                };
                PostEvent(sendMatchingRequestResults);
            };

            Action<bool> CallbackFailed = (TorF) =>
            {
                // On failure, listeners receive an empty ExistingSongs list rather than null,
                // along with Sucess false.
                var sendMatchingRequestResults = new OnSendMatchingRequestResults()
                {
                    SearchString = p_searchString, ExistingSongs = new List<UserSong>(), Sucess = false
                };
                PostEvent(sendMatchingRequestResults);
            };

            UserSongFC.Instance.CategorySearch(searchFilters, null, CallbackSuccess, CallbackFailed);
        }

        /// <summary>
        /// One server call feeds two events: the UserSong list under GenresSongs and their SongInfo
        /// projections under GenresTopSongs. Both carry the genre name and are passed success true,
        /// so SendDisplayResults posts both.
        /// </summary>
        public void SearchForGenresSongs(UserProfile p_user, string genreName)
        {
            DataManager.Instance.GetListOfSongsForGenre(p_user, genreName, (success, listOfSongs) =>
            {
                SendDisplayResults(true, SearchTypes.GenresSongs, DisplayObjectType.USER_SONG, listOfSongs.Cast<object>().ToList(),genreName);
                // The projection keeps one SongInfo per song, in order. Five songs give five
                // SongInfo items.
                SendDisplayResults(true, SearchTypes.GenresTopSongs, DisplayObjectType.SONG_INFO, listOfSongs.Select(s => s.SongInfo).Cast<object>().ToList(),genreName);
            });
        }

        public void SearchForGenres(UserProfile p_user)
        {
            // Unlike the other list queries, the genre list is not swapped for an empty list when
            // null.
            DataManager.Instance.GetGenresTypes(p_user, (success, genreData) =>
            {
                SendDisplayResults(success, SearchTypes.Genres, DisplayObjectType.GENRE, genreData.Cast<object>().ToList());
            });
        }

        /// <summary>
        /// Searches for the user's library on the server.
        /// Returns data where core search type is "Library"
        /// </summary>
        /// <param name="p_user">P_user.</param>
        public void SearchForLibrary(UserProfile p_user)
        {
            // A null library becomes an empty list, so a successful reply with no songs still
            // posts an empty USER_SONG list.
            UserSongFC.Instance.Get(p_user, (success, libraryUserSongs) =>
            {
                if (libraryUserSongs == null)
                {
                    libraryUserSongs = new List<UserSong>();
                }

                SendDisplayResults(success, SearchTypes.Library, DisplayObjectType.USER_SONG, libraryUserSongs.Cast<object>().ToList());
            });
        }

        /// <summary>
        /// Searches for the user's library With Albums on the server.
        /// Returns data where core search type is "LibraryAlbums"
        /// </summary>
        /// <param name="p_user">P_user.</param>
        public void SearchForLibraryAlbums(UserProfile p_user)
        {
            // Uses the same Get call as SearchForLibrary, but posts the result under LibraryAlbums
            // with the ALBUM_INFO display type.
            UserSongFC.Instance.Get(p_user, (success, libraryUserSongs) =>
            {
                if (libraryUserSongs == null)
                {
                    libraryUserSongs = new List<AlbumInfo>();
                }

                SendDisplayResults(success, SearchTypes.LibraryAlbums, DisplayObjectType.ALBUM_INFO, libraryUserSongs.Cast<object>().ToList());
            });
        }

        /// <summary>
        /// Searches for the popular songs on the server.
        /// Returns data where core search type is "Popular"
        /// </summary>
        /// <param name="p_user">P_user.</param>
        public void SearchForPopularSongInfos(UserProfile p_user)
        {
            // Posts SongInfo items under Popular. SearchForPopularUserSongs posts the UserSong
            // counterpart under AllPopular.
            DataManager.Instance.GetPopularSongInfos(p_user, (success, popSongs) =>
            {
                if (popSongs == null)
                {
                    popSongs = new List<SongInfo>();
                }

                SendDisplayResults(success, SearchTypes.Popular, DisplayObjectType.SONG_INFO, popSongs.Cast<object>().ToList());
            });
        }

        /// <summary>
        /// Searches for all popular songs on the server.
        /// </summary>
        /// <param name="p_user">P_user.</param>
        public void SearchForPopularUserSongs(UserProfile p_user)
        {
            DataManager.Instance.GetPopularUserSongs(p_user, (success, popSongs) =>
            {
                if (popSongs == null)
                {
                    popSongs = new List<UserSong>();
                }

                SendDisplayResults(success, SearchTypes.AllPopular, DisplayObjectType.USER_SONG, popSongs.Cast<object>().ToList());
            });
        }

        /// <summary>
        /// Searches for all recently added songs on the server.
        /// </summary>
        /// <param name="p_user">P_user.</param>
        public void SearchForRecentlyAddedUserSongs(UserProfile p_user)
        {
            // Same shape as the popular query, posted under AllRecentlyAdded as USER_SONG items.
            DataManager.Instance.GetRecentlyAddedUserSongs(p_user, (success, popSongs) =>
            {
                if (popSongs == null)
                {
                    popSongs = new List<UserSong>();
                }

                SendDisplayResults(success, SearchTypes.AllRecentlyAdded, DisplayObjectType.USER_SONG, popSongs.Cast<object>().ToList());
            });
        }

        /// <summary>
        /// Searches for all the songs with the provided tags (jingle, bgm etc.) on the server.
        /// </summary>
        /// <param name="p_user">P_user.</param>
        /// <param name="tagNames">Tag names.</param>
        public void SearchForSongTypes(UserProfile p_user, List<SongInfo.TagName> tagNames)
        {
            // A single server call covers all the tags. The combined result is then posted once
            // per requested tag.
            DataManager.Instance.GetSongsForTags(p_user, tagNames, (success, userSongs) =>
            {
                if (userSongs == null)
                {
                    userSongs = new List<UserSong>();
                }
                // Each tag posts the same combined list under its own search type. For example,
                // [Jingle, BGM] posts two identical lists, under Jingles and BGM. An empty tag
                // list posts nothing, a duplicate tag posts twice, and any tag other than the
                // three listed goes to AllTags.
                for (int i = 0; i < tagNames.Count; ++i)
                {
                    switch (tagNames[i])
                    {
                        case SongInfo.TagName.Jingle:
                            SendDisplayResults(success, SearchTypes.Jingles, DisplayObjectType.USER_SONG, userSongs.Cast<object>().ToList());
                            break;
                        case SongInfo.TagName.Beginner:
                            SendDisplayResults(success, SearchTypes.BeginnerSongs, DisplayObjectType.USER_SONG, userSongs.Cast<object>().ToList());
                            break;
                        case SongInfo.TagName.BGM:
                            SendDisplayResults(success, SearchTypes.BGM, DisplayObjectType.USER_SONG, userSongs.Cast<object>().ToList());
                            break;
                        default:
                            SendDisplayResults(success, SearchTypes.AllTags, DisplayObjectType.USER_SONG, userSongs.Cast<object>().ToList());
                            break;
                    }
                }
                
            });
        }

        /// <summary>
        /// Searches for all the fulfilled songs.
        /// </summary>
        /// <param name="p_user">P_user.</param>
        public void SearchForFulfilmentSongs(UserProfile p_user)
        {
            // Fulfilled requests come back as UserSong items and are posted under
            // RequestAllFullfilledSongs.
            DataManager.Instance.GetUserFulfilmentUserSongs(p_user, (success, fulfilledSongs) =>
            {
                if (fulfilledSongs == null)
                {
                    fulfilledSongs = new List<UserSong>();
                }

                SendDisplayResults(success, SearchTypes.RequestAllFullfilledSongs, DisplayObjectType.USER_SONG, fulfilledSongs.Cast<object>().ToList());
            });
        }

        /// <summary>
        /// Searches for all user's favorites.
        /// </summary>
        /// <param name="p_user">P_user.</param>
        public void SearchForFavorites(UserProfile p_user)
        {
            // A null favorites list is posted as empty, so a successful reply always clears or
            // fills the Favorites view.
            DataManager.Instance.GetFavorites(p_user, (success, usersFavorites) =>
            {
                if (usersFavorites == null)
                {
                    usersFavorites = new List<UserSong>();
                }

                SendDisplayResults(success, SearchTypes.Favorites, DisplayObjectType.USER_SONG, usersFavorites.Cast<object>().ToList());
            });
        }

        /// <summary>
        /// Gets all the user's requests for songs.
        /// </summary>
        /// <param name="p_user">P_user.</param>
        public void SearchForUserRequests(UserProfile p_user)
        {
            // One reply is split into two events by IsFastTrack, and both are posted even when one
            // side is empty. For example, three requests with one fast-tracked give two under
            // UsersRequests and one under UserFastTrackedRequests.
            DataManager.Instance.GetUserSongRequests(p_user, (success, UserRequestedSongRequests) =>
            {
                if (UserRequestedSongRequests == null)
                {
                    UserRequestedSongRequests = new List<SongRequest>();
                }

                SendDisplayResults(success, SearchTypes.UsersRequests, DisplayObjectType.SONG_REQUEST, UserRequestedSongRequests.Where(r=>r.IsFastTrack == false).ToList().Cast<object>().ToList());
                SendDisplayResults(success, SearchTypes.UserFastTrackedRequests, DisplayObjectType.SONG_REQUEST, UserRequestedSongRequests.Where(r=>r.IsFastTrack == true).ToList().Cast<object>().ToList());
            });
        }

        /// <summary>
        /// Gets the most trending requests i.e. requests with the greatest number of votes(upvotes)
        /// </summary>
        /// <param name="p_user">P_user.</param>
        public void SearchForTrendingRequests(UserProfile p_user)
        {
            DataManager.Instance.GetTrendingSongRequests(p_user, (success, TrendingSongRequests) =>
            {
                if (TrendingSongRequests == null)
                {
                    TrendingSongRequests = new List<SongRequest>();
                }
                else
                {
                    // Requests are ordered by RequestCount, highest first. OrderByDescending is
                    // stable, so ties keep the server's order: counts 2, 9, 2 become 9, 2, 2.
                    TrendingSongRequests = TrendingSongRequests.OrderByDescending(f => f.RequestCount).ToList();
                }

                SendDisplayResults(success, SearchTypes.TrendingRequests, DisplayObjectType.SONG_REQUEST, TrendingSongRequests.Cast<object>().ToList());
            });
        }

        /// <summary>
        /// Searches for user requests that contain the given search string.
        /// </summary>
        /// <param name="p_user">P_user.</param>
        /// <param name="p_searchString">The string to look for in a song request</param>
        /// <param name="maxNumberOfList">Maximum number of list.</param>
        public void SearchMatchingRequests(UserProfile p_user, string p_searchString, int maxNumberOfList = 0)
        {
            // maxNumberOfList is forwarded as the last argument of SearchRequests. The reply list
            // is placed in the event as received, with no null substitution.
            DataManager.Instance.SearchRequests(p_searchString, p_user, (success, Requests) =>
            {
                var sendMatchingRequestResults = new OnSendMatchingRequestResults()
                {
                    SearchString = p_searchString,
                    SimilarMatchingSongRequests = Requests,
                    RequestsType = MatchingRequestsSearchType.SIMILAR,
                    Sucess = success
                };
                PostEvent(sendMatchingRequestResults);
            }, maxNumberOfList);
        }

        /// <summary>
        /// Searches for all songs in the currently logged user's list of recently played songs/.
        /// </summary>
        /// <param name="p_user">P_user.</param>
        public void SearchForRecentlyPlayed(UserProfile p_user)
        {
            // Play history is posted under RecentlyPlayedHistory, and a null list is posted as
            // empty.
            DataManager.Instance.GetUserPlayHistory(p_user, (success, playedSongs) =>
            {
                if (playedSongs == null)
                {
                    playedSongs = new List<UserSong>();
                }

                SendDisplayResults(success, SearchTypes.RecentlyPlayedHistory, DisplayObjectType.USER_SONG, playedSongs.Cast<object>().ToList());
            });
        }

        /// <summary>
        /// Searches for all more recently added songs
        /// </summary>
        /// <param name="p_user">P_user.</param>
        public void SearchForRecentlyAdded(UserProfile p_user)
        {
            // Posts SongInfo items, unlike SearchForRecentlyAddedUserSongs, which posts UserSong
            // items under a different search type.
            DataManager.Instance.GetRecentlyAddedSongInfos(p_user, (success, recentlyAddedSongs) =>
            {
                if (recentlyAddedSongs == null)
                {
                    recentlyAddedSongs = new List<SongInfo>();
                }

                SendDisplayResults(success, SearchTypes.RecentlyAdded, DisplayObjectType.SONG_INFO, recentlyAddedSongs.Cast<object>().ToList());
            });
        }

        /// <summary>
        /// Handles a song request.
        /// </summary>
        /// <param name="p_songRequest">P_song request.</param>
        /// <param name="finishCallback">Callback success result i.e. success : true || failure : false</param>
        /// <param name="p_userProfile">P_user profile.</param>
        public void RequestAdditionToSong(SongRequest p_songRequest,Action<bool> finishCallback,UserProfile p_userProfile)
        {
            // On success, the upvote event is posted and the user's request lists are re-queried,
            // which leads to two more events. finishCallback runs on both outcomes, after the
            // upvote event.
            DataManager.Instance.RequestAdditionToSong(p_songRequest,p_userProfile, (success) =>
            {
                if (success)
                {
                    var successfulRequestData = new OnUpvoteRequestSuccess();
                    successfulRequestData.NewSongRequest = p_songRequest;
                    PostEvent(successfulRequestData);
                    SearchForUserRequests(p_userProfile);
                }

                finishCallback?.Invoke(success);
            });
        }

        /// <summary>
        /// Requests the user songs statistics.
        /// </summary>
        /// <param name="userProfile">User profile.</param>
        public void RequestUserSongsStatistics(UserProfile userProfile)
        {
            // Without a connection, the method returns before any server call, so no statistics
            // event is posted.
            if (!DataManager.Instance.IsInternetConnected)
                return;

            // Only a successful reply posts OnGetUserSongsStatisticsFinished. A failure is silent.
            DataManager.Instance.GetUserSongsStatistics(userProfile,3, (success, callbackList) =>
            {
                if (success)
                {
                    var searchDisplayDataToSend = new OnGetUserSongsStatisticsFinished();
                    searchDisplayDataToSend.ListWeekStatusData = callbackList;
                    PostEvent(searchDisplayDataToSend);
                }
            });
        }

        
        /// <summary>
        /// Sends the search results to whoever is listening.
        /// </summary>
        /// <param name="success">If set to <c>true</c> success.</param>
        /// <param name="searchTypes">Search types.</param>
        /// <param name="displayObjectType">Display object type.</param>
        /// <param name="listOfSearchedData">List of searched data.</param>
        /// <param name="searchedGenre">Searched genre.</param>
        private void SendDisplayResults(bool success, SearchTypes searchTypes, DisplayObjectType displayObjectType, List<object> listOfSearchedData, string searchedGenre = "")
        {
            // A failed call posts nothing, so every list search that uses this helper leaves
            // listeners without an event on failure.
            if (success)
            {
                var searchDisplayDataToSend = new OnSendDisplayResults();
                searchDisplayDataToSend.Successfull = success;
                searchDisplayDataToSend.SearchType = searchTypes;
                // A null SearchString and a false FoundString mark these as list results. This
                // sets them apart from SearchForTabOnServer's events, which carry the typed search
                // string.
                searchDisplayDataToSend.SearchString = null;
                searchDisplayDataToSend.FoundString = false;
                searchDisplayDataToSend.SearchedGenre = searchedGenre;
                searchDisplayDataToSend.DictOfDisplayDatas = new Dictionary<DisplayObjectType, List<object>>();

                // A null list still gets its key, paired with an empty list. DictOfDisplayDatas
                // therefore always holds exactly one entry, keyed by displayObjectType.
                if (listOfSearchedData != null)
                {
                    searchDisplayDataToSend.DictOfDisplayDatas.Add(displayObjectType, listOfSearchedData);
                }
                else
                {
                    searchDisplayDataToSend.DictOfDisplayDatas.Add(displayObjectType, new List<object>());
                }

                PostEvent(searchDisplayDataToSend);
            }
        }

        /// <summary>
        /// Requests the song.
        /// </summary>
        /// <param name="p_userProfile">P_user profile.</param>
        /// <param name="SongName">Song name.</param>
        /// <param name="musicDirector">Music director.</param>
        /// <param name="SongArtist">Song artist.</param>
        /// <param name="SongAlbum">Song album.</param>
        /// <param name="Lyricist">Lyricist.</param>
        /// <param name="movieName">Movie name.</param>
        /// <param name="year">Year.</param>
        public void RequestSong(UserProfile p_userProfile, string SongName,string musicDirector , string SongArtist, string SongAlbum, string Lyricist, string movieName,string year)
        {
            // The server callback returns only a success flag, so the SongRequest in the event is
            // built locally from the arguments. A failure posts nothing, and the caller gets no
            // callback.
            DataManager.Instance.RequestSong(p_userProfile, SongName, musicDirector,SongArtist, SongAlbum, Lyricist, movieName, year, (success) => {

                if (success)
                {
                    var successfulRequestData = new OnSongRequestSuccess();
                    // RequestCount 1, CreatedNew and CurrentUserRequested describe a request just
                    // made by this user. IsFastTrack false keeps it out of the fast-tracked list.
                    successfulRequestData.NewSongRequest = new SongRequest(){
                        CreatedNew = true,
                        CurrentUserRequested = true,
                        IsFastTrack = false,
                        Lyricist = Lyricist,
                        MovieName = movieName,
                        Album = SongAlbum,
                        MusicDirector = musicDirector,
                        SongArtist = SongArtist,
                        SongName = SongName,
                        RequestCount = 1,
                        DateRequested = DateTime.Now
                    };
                    PostEvent(successfulRequestData);
                }
            });
        }
    }
}
