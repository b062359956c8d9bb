/*
 * Keeps user profiles in step between the server and the local store, exposed as a lazily created
 * singleton. Get asks the server when online and otherwise falls back to the locally registered
 * profile; a server copy is written locally by updating an existing row or saving a new one. Sync
 * does the same refresh, then pulls the user's song library and saves it. It also walks the
 * library one song at a time to sync Mnk data for favorites and lessons, and posts
 * OnSyncUserUpdateFinished. SyncLanguages fetches the language list and posts it on the EventBus.
 */
using System;
using System.Collections.Generic;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using UnityEngine;

namespace briraTix.Dalnodex.DataAccess
{
    public class UserProfileFC : DMFacade<UserProfile>
    {
        static UserProfileFC instance;
        public static UserProfileFC Instance { get { return instance ?? (instance = new UserProfileFC()); } }

        /// <summary>
        /// Saves locally before registering with the server, and counts local profiles only
        /// afterwards, so a profile that is the only one on the device makes the count 1.
        /// </summary>
        public override void Create(UserProfile obj, Action<bool> p_callbackComplete)
        {
            Debug.Log("User Profile CREATE " + obj.Email);

            DataManager.Instance.userProfileDao.SaveProfile(obj);
            DataManager.Instance.RegisterUser(obj, p_callbackComplete);

            // Setup the TotalPlaytimeCountUpdateIndexSent to 999 if they are creating a new account.
            if(DataManager.Instance.GetCountOfAllLocalUserProfilesOnDevice() == 1)
            {
                Debug.Log("Setup the TotalPlaytimeCountUpdateIndexSent to 999 if they are creating a new account");
                PlayerPreferencesManager.TotalPlaytimeCountUpdateIndexSent = 999;
            }
        }

        /// <summary>
        /// p_email serves as the object id. The online branch can still end in the local lookup
        /// when the server reports no such user.
        /// </summary>
        public override void Get(string p_email, Action<UserProfile> p_callbackSuccessFinish, Action<bool> p_callbackFailed)
        {
            var successCallback = new Action<bool, UserProfile>((bool p_userExists, UserProfile p_value) => {
                if(p_userExists)
                {
                    if(DataManager.Instance.userProfileDao.DoesUserExistonLocal(p_value))
                    {
                        DataManager.Instance.userProfileDao.UpdateUserProfileLocal(p_value);
                    }
                    else
                    {
                        DataManager.Instance.userProfileDao.SaveProfile(p_value);
                    }
                    p_callbackSuccessFinish(p_value);
                }
                else
                {
                    GetUserFromDatabase(p_email, p_callbackSuccessFinish, p_callbackFailed);
                }
            });

            if (DataManager.Instance.IsInternetConnected)
            {
                DataManager.Instance.GetUserDetails(p_email, successCallback);
            }
            else
            {
				GetUserFromDatabase(p_email, p_callbackSuccessFinish, p_callbackFailed);
            }
        }
        
        /// <summary>
        /// Succeeds only when offline and a local profile exists whose activeFlag is nonzero. Because of the
        /// short-circuit, activeFlag is read only when offline. When reached from the online path,
        /// this fails unless the connection dropped in between.
        /// </summary>
        void GetUserFromDatabase(string p_email, Action<UserProfile> p_callbackSuccessFinish, Action<bool> p_callbackFailed)
        {
            
            var localUserProfile = DataManager.Instance.GetLocallyRegisteredUserProfile(p_email);

            if (!DataManager.Instance.IsInternetConnected && localUserProfile != null && (localUserProfile.activeFlag != 0))
            {
                if (p_callbackSuccessFinish != null)
                {
                    p_callbackSuccessFinish(localUserProfile);
                }
            }
            else
            {
                Debug.Log("user does not exists on DB or connection down");
                if (p_callbackFailed != null)
                {
                    p_callbackFailed(false);
                }
            }
        }
        public override void Remove(UserProfile obj, Action<bool> p_callbackFailed = null)
        {
            throw new NotSupportedException();
        }

        public override void Search(Dictionary<string, object> searchParms, Action<bool> cancelMethod, Action<List<UserProfile>> p_callbackSuccessFinish, Action<bool> p_callbackFailed = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes to the local store only; nothing is sent to the server and the callback is never
        /// called.
        /// </summary>
        public override void Set(UserProfile obj, Action<bool> p_callbackFailed = null)
        {
            DataManager.Instance.userProfileDao.SaveProfile(obj);
        }

        /// <summary>
        /// Unlike Get, this always asks the server, with no IsInternetConnected check; p_callback
        /// gets false only when the server reports no such user.
        /// </summary>
        public override void Sync(UserProfile obj, Action<bool> p_callback)
        {
            var usersLikedSongList = new Action<bool, UserProfile>((p_userExits, p_value) => {
                if(p_userExits)
                {
                    var onsync = new OnSyncUserUpdateFinished();
                    onsync.UserProfile = p_value;
                    
                    if(DataManager.Instance.userProfileDao.DoesUserExistonLocal(p_value))
                    {
                        DataManager.Instance.userProfileDao.UpdateUserProfileLocal(p_value);
                    }
                    else
                    {
                        DataManager.Instance.userProfileDao.SaveProfile(p_value);
                    }
                    
                    //user library
                    var usersUpdatedLibrarySongList = new Action<bool, List<UserSong>>((success, p_slist) => {
                        if(success)
                        {
                            UserSongFC.Instance.SyncSongList(p_slist);
                            if(p_slist.Count > 0)
                            {
                                // Starts the per-song chain at index 0. The Count check matters
                                // because the chain indexes the list before any bounds check. The
                                // true callback and the event below are issued right after this
                                // call and are not tied to the chain's completion.
                                DonwloadMnkInListByIndexOrder(obj,p_slist,0);
                            }
                        }
                        if(p_callback != null)
                        {
                            p_callback(true);
                        }
                        
                        EventBus.Instance.PostEvent<OnSyncUserUpdateFinished>(onsync);
                    });
                    UserSongFC.Instance.Get(obj, usersUpdatedLibrarySongList);
                }
                else
                {
                    if(p_callback != null)
                    {
                        p_callback(false);
                    }
                }
            });
            DataManager.Instance.GetUserDetails(obj.Email, usersLikedSongList);
        }

        /// <summary>
        /// Handles p_slist[currentIndex], then recurses from inside the callback for the next
        /// index, so songs are handled strictly one after another. Example: for three songs where
        /// index 0 is a favorite, index 1 is neither and index 2 is a lesson, 0 is synced, 1 is
        /// skipped, 2 is synced, and the chain stops when currentIndex reaches 3. No failure
        /// callback goes to UserSongFC.Get, so a failed lookup ends the chain at that song.
        /// </summary>
        void DonwloadMnkInListByIndexOrder(UserProfile obj, List<UserSong> p_slist, int currentIndex)
        {
            UserSongFC.Instance.Get(obj, p_slist[currentIndex].SongInfo, (UserSong usersong) => {
                if(usersong.FavoriteFlag || usersong.SongInfo.IsLessonFlag)
                {
                    DataManager.Instance.SyncMnk(obj, usersong, (UserSong p_song) => {
                        // The next song is requested before this one is saved; a null p_song is
                        // simply not saved and does not stop the chain.
                        currentIndex++; //counter
						if (p_slist.Count > currentIndex)
						{
							DonwloadMnkInListByIndexOrder(obj, p_slist, currentIndex);
						}
                        if (p_song != null)
                        {
                            DataManager.Instance.SaveSong(p_song);
                        }
                        
                    });
                    
                    
                }
                else
                {
                    currentIndex++;
                    if (p_slist.Count > currentIndex)
                    {
                        DonwloadMnkInListByIndexOrder(obj, p_slist, currentIndex);
                    }
                }
                  
            });
        }
        
        /// <summary>
        /// Posts OnSyncLanguagesFinished only when the success callback runs; no failure path is
        /// wired here.
        /// </summary>
        public void SyncLanguages()
        {
            var update = new OnSyncLanguagesFinished();
            
            var successCallback = new Action<List<string>>((List<string> listOfLanguages) => {
                update.ListOfLanguages = listOfLanguages;
                EventBus.Instance.PostEvent<OnSyncLanguagesFinished>(update);
            });
            DataManager.Instance.GetLanguages(successCallback);
        }  
    }
}
