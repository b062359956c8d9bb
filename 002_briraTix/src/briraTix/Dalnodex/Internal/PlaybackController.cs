using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Ongaku.Data;
using Component_MnkPlayer;
using Component_Ongaku;
using Component_Zip;
using Component_SongPlayer;
using briraTix.Dalnodex.DalnodexAnalytics;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Models.Dummie;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;

namespace briraTix.Dalnodex.Internal
{
    public class PlaybackController : BaseController
    {
        public static PlaybackController Instance;

        string lastRequestedSong;
        PlaybackPanel panel;

        UserSong userSong;

        public PlaybackController()
        {
            Instance = this;
        }

        public bool IsInitialized { get; private set; }
        
        public static InstrumentLoader CreateInstrumentLoader()
        {
            var platform = GetPlatformForInstruments();
            if (platform == null)
            {
                return null;
            }

            var folder = Path.Combine("Instruments", platform);
            return new LocalAssetBundleLoader(GuiManager.Instance, Path.Combine(Application.persistentDataPath, folder));
        }

        public void Initialize(PlaybackPanel panel)
        {
            if (IsInitialized) return;

            this.panel = panel;
            this.IsInitialized = true;
        }

        public void LoadSong(UserSong userSong)
        {
            if (!GuiManager.Instance.IsPanelActive(PanelType.Playback))
            {
                Debug.Log("Ignoring song: not in playback");
                return;
            }

            if (lastRequestedSong != null &&
                userSong.SongInfo.ServerGUID != lastRequestedSong)
            {
                Debug.Log("Ignoring song: not the most recent request");
                return;
            }

            this.userSong = userSong;
            Blocker.Instance.Show("Loading");
            GetDecryptedSongPackageData(userSong, data =>
            {
                Blocker.Instance.Hide();

                if (data == null)
                    return;

                Blocker.Instance.Show("Loading");
                var songPackage = SongPackage.Open(new ZipReader(data, Application.persistentDataPath));
                panel.Player.LoadSong(songPackage, success =>
               {
                   Blocker.Instance.Hide();
                   PostEvent(new OnSendTabData { TabData = success ? new TabDisplayData { UserSong = userSong } : null });
                   Debug.Log("Finished loading song!");
               });
            });

        }

        public void SetLastRequestedSong(UserSong userSong)
        {
            lastRequestedSong = userSong.SongInfo.ServerGUID;
        }

        public void ShareRecording(string path)
        {
            Debug.Log("Sharing: " + path + " flag " + userSong.SongInfo.IsLessonFlag);
            if (userSong.SongInfo.IsLessonFlag)
            {
                SubmitRecordingToServer(path);
            }
            else
            {
                var subject = "Recording";
                var message = "Share Recording!";
                ShareFile.Share(path, subject, message);
            }

            // Analytics: Event
            AnalyticsManager.Instance.ShareSongEvent(userSong);
        }

        void SubmitRecordingToServer(string path)
        {
            Blocker.Instance.Show("Uploading");
            DataManager.Instance.SaveRecording(userSong.UserProfileGuid,
                userSong.SongInfo.LessonServerGUID, userSong.SongInfo.ServerGUID,
                KaraokeView.LatestRecordingDuration, KaraokeView.LatestRecordingReverb,
                path, (sucess) =>
               {
                   Blocker.Instance.Hide();

                   OnSendRecording data = new OnSendRecording();

                   if (sucess)
                   {
                       ModalPanel.Show("Submitted", "Your recording has been submitted sucessfully");

                       if (userSong.SongInfo.IsLessonFlag)
                       {
                           userSong.isCompleted = true; // Mark song as completed
                       }

                       data.UploadSuccess = true;

                   }
                   else
                   {
                       data.UploadSuccess = false;
                       ModalPanel.Show("Failed", "Something went wrong, please try again later");
                   }

                   PostEvent(data);
               });
        }

        public void TryToDownloadInstruments(List<BankProgramIndex> missingInstruments, Action callback)
        {
            var platform = GetPlatformForInstruments();
            if (platform == null)
            {
                callback();
                return;
            }

            var codes = missingInstruments.Select(index => index.Code).ToArray();

            Debug.Log("Will try to download the following instruments for " + platform + ":");
            foreach (string code in codes)
            {
                Debug.Log("- " + code);
            }

            DataManager.Instance.GetInstrumentsDownloadData(platform, codes, instrumentDownloadData =>
           {
               if (instrumentDownloadData == null)
               {
                   Debug.LogError("Problem getting instruments from server");
                   callback();
                   return;
               }

               var n = instrumentDownloadData.Entries.Count;
               if (n == 0)
               {
                   Debug.Log("No instruments found on server...");
                   callback();
                   return;
               }

               Debug.Log("The following instruments were found on the server:");
               Debug.Log(instrumentDownloadData.ToString());

               var mb = instrumentDownloadData.CalculateTotalSize() / 1024f / 1024f;
               var message = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Manoké needs to download {0} instruments ({1:0.00} MB) in order to play this song. Proceed?", n, mb);

               Action continuation = () =>
               {
                   Blocker.Instance.Hide();
                   ModalProgressPanel.Show("Downloading Instruments", "Please wait a moment...");
                   ModalProgressPanel.SetProgress(0);
                   InstrumentDownloader.Download(GuiManager.Instance, platform, instrumentDownloadData, errors =>
                       {
                           ModalProgressPanel.Hide();

                           Blocker.Instance.Show(null, null);

                           if (errors == null || errors.Count == 0)
                           {
                               callback();
                           }
                           else
                           {
                               var sb = new System.Text.StringBuilder();
                               sb.AppendLine("The following downloads have failed:");
                               foreach (var error in errors)
                               {
                                   sb.AppendLine("- " + error);
                               }

                               var text = sb.ToString().Trim();

                               Blocker.Instance.Hide();
                               ModalPanel.Show("Warning", text, () =>
                               {
                                   Blocker.Instance.Show(null, null);
                                   callback();
                               });
                           }
                       }, (p) =>
                       {
                           ModalProgressPanel.SetProgress(p);
                       });
               };

               if (platform == "android" || platform == "ios")
               {
                   Blocker.Instance.Hide();
                   ModalYesNoPanel.Show("Download Instruments", message, "Yes", "No", (yes) =>
                   {
                       Blocker.Instance.Show("Loading");

                       if (yes)
                       {
                           continuation();
                       }
                       else
                       {
                           Blocker.Instance.Hide();
                           ModalPanel.Show("Warning", "Since you didn't download the required instruments, the song won't play correctly. But you can still browse the notation!", () =>
                           {
                               Blocker.Instance.Show("Loading");
                               callback();
                           });
                       }
                   });
                   return;
               }

               continuation();

           });
        }

        static void GetDecryptedSongPackageData(UserSong userSong, Action<byte[]> callback)
        {
            if (userSong.SongInfo.Artist != null && userSong.SongInfo.Artist.StartsWith("DebugSong"))
            {
                var data = DebugSongs.Instance;
                if (data == null)
                {
                    callback(null);
                    return;
                }

                var songName = userSong.SongInfo.SongName;
                var result = data.Zips.FirstOrDefault(s => s.name == songName);
                if (result == null)
                {
                    callback(null);
                    return;
                }

                callback(result.bytes);
                return;
            }

            try
            {
                var mnkData = System.IO.File.ReadAllBytes(userSong.LocalFilePath);

                var data = InMemorySecureFile.DecryptFile(mnkData);

                callback(data);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
                callback(null);
            }
        }

        static string GetPlatformForInstruments()
        {
#if UNITY_ANDROID
            return "android";
#elif UNITY_WIN || UNITY_EDITOR
            return "windows";
#elif UNITY_STANDALONE_OSX
            return "osx";
#elif UNITY_IPHONE
            return "ios";
#else
            // Not supporting instruments, we'll use the default mode...
            return null;
#endif
        }
    }
}
