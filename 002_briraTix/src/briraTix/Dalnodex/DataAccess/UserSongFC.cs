/*
 * Facade over user songs and their metadata, exposed as a lazily created singleton. The base-class
 * operations throw NotSupportedException, and the work happens in overloads that take the user
 * profile. Lookups read the local store first and fall back to DataManager server calls, saving
 * what the server returns. Writes go through DataManager.SaveSong or SaveSongList, with Set also
 * pushing the favorite state to the server. Failures reach callers as false, null or a
 * false-flagged callback.
 */
using System;
using System.Collections.Generic;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Enum;
using static briraTix.Dalnodex.Enum.Search;
using UnityEngine;

namespace briraTix.Dalnodex.DataAccess
{
    public class UserSongFC : DMFacade<UserSong>
    {
        static UserSongFC instance;
        public static UserSongFC Instance { get { return instance ?? (instance = new UserSongFC()); } }
        public override void Get(string objID, Action<UserSong> p_callbackSuccessFinish, Action<bool> p_callbackFailed = null)
        {
            throw new NotSupportedException();
        }

        public override void Set(UserSong obj, Action<bool> p_callbackFailed = null)
        {
            throw new NotSupportedException();
        } 

        public override void Create(UserSong p_userSong, Action<bool> p_callbackFailed = null)
        {
            throw new NotSupportedException();
        }

        public override void Search(Dictionary<string, object> searchParms, 
                                    Action<bool> cancelMethod,
                                    Action<List<UserSong>> p_callbackSuccessFinish, 
                                    Action<bool> p_callbackFailed = null)
        {
            throw new NotSupportedException();
        }
        
        /// <summary>
        /// A local hit returns at once with no server call. On a miss the song is fetched by
        /// p_songInfo.ServerGUID, saved locally, and then handed back.
        /// </summary>
        public void Get(UserProfile p_userProfile, SongInfo p_songInfo, Action<UserSong> p_callbackSuccessFinish, Action<bool> p_callbackFailed = null)
        {
            var userSong = DataManager.Instance.GetLocalUserSong(p_userProfile, p_songInfo);
            
            if(userSong == null)
            {
                var successCallback = new Action<bool,UserSong>((success, p_value) => {
                    if(success)
                    {
                        DataManager.Instance.SaveSong(p_value);
                        // Invoked without a null check, so a success callback is required whenever
                        // the song is not stored locally.
                        p_callbackSuccessFinish(p_value);
                    }
                    else
                    {
                        if(p_callbackFailed != null)
                        {
                            p_callbackFailed(false);
                        }
                    }
                });
                DataManager.Instance.GetSongDetails(p_userProfile, p_songInfo.ServerGUID, successCallback);	
            }
            else
            {
                if(p_callbackSuccessFinish != null)
                {
                    p_callbackSuccessFinish(userSong);
                }
            }
        }

        /// <summary>
        /// Resolves SongInfo by server GUID, locally first and otherwise from the song details
        /// fetched for p_userProfile, which are not saved here. On failure the callback gets false
        /// with null, because songInfo is null in that branch.
        /// </summary>
        public void GetSongInfo(UserProfile p_userProfile, string serverGUID, Action<bool, SongInfo> p_callbackSuccess)
        {
            var songInfo = DataManager.Instance.GetLocalSongInfo(serverGUID);
            if (songInfo == null)
            {
                Action<bool, UserSong> getMyUserSongCallback = (success, p_value) =>
                {
                    if (success)
                    {
                        p_callbackSuccess(true, p_value.SongInfo);
                    }
                    else
                    {
                        p_callbackSuccess?.Invoke(false, songInfo);
                    }
                };
                DataManager.Instance.GetSongDetails(p_userProfile, serverGUID, getMyUserSongCallback);
            }
            else
            {
                p_callbackSuccess(true, songInfo);
            }
        }

        /// <summary>
        /// On failure the list is null, not empty, so callers must check the flag before using it.
        /// The two Get overloads differ only in the list's element type, so a lambda passed to them
        /// needs explicit typing, such as a typed Action variable, when its body does not settle
        /// which one applies.
        /// </summary>
        public void Get(UserProfile p_userProfile, Action<bool, List<UserSong>> p_callback)
        {
            var successCallback = new Action<bool, List<UserSong>>((success, p_value) => {
                if(success)
                {
                    p_callback(true, p_value);
                }
                else
                {
                    p_callback(false, null);
                }
            });
            DataManager.Instance.GetUserLibrary(p_userProfile, successCallback);
        }

        /// <summary>
        /// Album form of the library fetch; failure likewise yields false with null.
        /// </summary>
        public void Get(UserProfile p_userProfile, Action<bool, List<AlbumInfo>> p_callbackSuccess)
        {
            var successCallback = new Action<bool, List<AlbumInfo>>((success, p_value) => {
                if(success)
                {
                    p_callbackSuccess(true, p_value);
                }
                else
                {
                    p_callbackSuccess(false, null);
                }
            });
            DataManager.Instance.GetUserLibraryAlbums(p_userProfile, successCallback);
        }
        
        /// <summary>
        /// The wrapper lets callback be null.
        /// </summary>
        public void ForceUpdateSongsAsLessons(UserProfile userProfile, List<UserSong> lessonSong, Action callback)
        {
            var forceUpdateCallback = new Action(() => {
                callback?.Invoke();
            });
                
            DataManager.Instance.ForceUpdateSongsAsLessons(userProfile, lessonSong, forceUpdateCallback);
        }
        
        public override void Remove(UserSong obj, Action<bool> p_callbackFailed = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Expects the same "user" and "searchString" keys as the song-request search. Results
        /// arrive as songs grouped by WorldSearchSubCategories together with a list of albums.
        /// </summary>
        public void CategorySearch(Dictionary<string, object> searchParms, Action<bool> cancelMethod, Action<Dictionary<WorldSearchSubCategories,List<UserSong>>, List<AlbumInfo>> p_callbackSuccessFinish, Action<bool> p_callbackFailed = null)
        {
            var userProfile = (UserProfile)searchParms["user"];
            string searchString = searchParms["searchString"].ToString();
            
            var successCallback = new Action<bool, Dictionary<WorldSearchSubCategories,List<UserSong>>, List<AlbumInfo>>((success,p_value,albums) => {
                if(success)
                {
                    p_callbackSuccessFinish(p_value, albums);
                }
                else
                {
                    Debug.Log("search failed ");
                    if(p_callbackFailed != null)
                    {
                        p_callbackFailed(false);
                    }
                }
            });
            DataManager.Instance.SearchSongs(userProfile, searchString, successCallback);
        }
        
        /// <summary>
        /// The local save comes first, then the favorite state is sent to the server.
        /// </summary>
        public void Set(UserProfile p_userProfile, UserSong obj, Action<bool> p_callbackFailed = null)
        {
            DataManager.Instance.SaveSong(obj);
            DataManager.Instance.SaveFavToServer(p_userProfile, obj);
        }

        /// <summary>
        /// p_callbackFailed is called with true after the local save; there is no failure path.
        /// </summary>
        public override void Sync(UserSong obj, Action<bool> p_callbackFailed = null)
        {
            DataManager.Instance.SaveSong(obj);
            if(p_callbackFailed != null)
            {
                p_callbackFailed(true);
            }
        }
        
        /// <summary>
        /// Saves the whole list in one DataManager call, then reports true; UserProfileFC.Sync uses
        /// this for the fetched library.
        /// </summary>
        public void SyncSongList(List<UserSong> objList, Action<bool> p_callbackFinished = null)
        {
            DataManager.Instance.SaveSongList(objList);
            if(p_callbackFinished != null)
            {
                p_callbackFinished(true);
            }
        }
        
    }
}
