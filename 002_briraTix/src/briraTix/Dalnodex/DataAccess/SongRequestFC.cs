/*
 * Song-request facade exposed as a lazily created singleton, in which only Search does work. It
 * forwards a search string and a user profile to DataManager.SearchRequests and routes the outcome
 * to the caller's callbacks. The remaining base operations throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using briraTix.Dalnodex.Models;
using UnityEngine;

namespace briraTix.Dalnodex.DataAccess
{
    public class SongRequestFC : DMFacade<SongRequest>
    {
        static SongRequestFC instance;
        public static SongRequestFC Instance { get { return instance ?? (instance = new SongRequestFC()); } }
        public override void Get(string objID, Action<SongRequest> p_callbackSuccessFinish, Action<bool> p_callbackFailed = null)
        {
            throw new NotSupportedException();
        }

        public override void Create(SongRequest p_userSong, Action<bool> p_callbackFailed = null)
        {
            throw new NotSupportedException();
        }

        public void Create(UserProfile p_userProfile, string p_songName, string p_songArtist, string p_songAlbum, Action<bool> p_callbackFailed = null)
        {
        }

        /// <summary>
        /// searchParms must hold "searchString" (any object, turned to text with ToString) and
        /// "user" as a UserProfile. A missing key throws KeyNotFoundException and a wrong type
        /// throws InvalidCastException before any request is made.
        /// </summary>
        public override void Search(Dictionary<string, object> searchParms, Action<bool> cancelMethod, Action<List<SongRequest>> p_callbackSuccessFinish, Action<bool> p_callbackFailed = null)
        {
            var successCallback = new Action<bool, List<SongRequest>>((success, p_value) => {
                if(success)
                {
                    // Invoked without a null check, so p_callbackSuccessFinish must be supplied.
                    p_callbackSuccessFinish(p_value);
                }
                else
                {
                    Debug.Log("search failed ");
                    if(p_callbackFailed != null)
                    {
                        // Failure is always reported as false; the bool carries no further detail.
                        p_callbackFailed(false);
                    }
                }
            });
            DataManager.Instance.SearchRequests(searchParms["searchString"].ToString(), (UserProfile)searchParms["user"], successCallback);
        }

        public override void Remove(SongRequest obj, Action<bool> p_callbackFailed = null)
        {
            throw new NotSupportedException();
        }

        public override void Set(SongRequest obj, Action<bool> p_callbackFailed = null)
        {
            throw new NotSupportedException();
        }

        public override void Sync(SongRequest obj, Action<bool> p_callbackFailed = null)
        {
            throw new NotSupportedException();
        }
    }
}
