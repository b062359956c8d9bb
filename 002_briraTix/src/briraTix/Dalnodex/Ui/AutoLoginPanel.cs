/*
 * Startup panel that decides how to log in when it opens. One frame after Open, it checks the
 * connection and saves the user region if none is stored. It then checks that the running version
 * meets the minimum. After that it posts an auto-login request with saved credentials, or sends
 * the user to the login panel. If a connection check fails at any step, it posts an offline login
 * request instead. The login result comes back as a success or failure event, which switches to
 * the main panels or the login panel while this panel is showing.
 */
using System;
using System.Collections;
using briraTix.Login;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
    public class AutoLoginPanel : BasePanel,
                                            IEventListener<OnUserLoginSuccessOpenMainPanel>,
                                            IEventListener<OnUserLoginFailure>
    {
        public override void Setup()
        {
            base.Setup();
            // Subscribing registers both HandleEvent implementations with the bus.
            EventBus.Instance.Subscribe(this);
        }


        public void ButtonMoveToLogin()
        {
            GuiManager.Instance.ActivateExclusivePanel(PanelType.Login);
        }

        public override void Open()
        {
            base.Open();
            ScreenHelper.ForcePortrait();
            // Open returns at once. The login checks run later in DelayedOpen.
            StartCoroutine(DelayedOpen());
        }

        void IEventListener<OnUserLoginFailure>.HandleEvent(OnUserLoginFailure message)
        {
            // Events arrive whenever the panel is subscribed. This check switches panels only
            // while this panel is showing in the hierarchy.
            if (gameObject.activeInHierarchy)
            {
                GuiManager.Instance.ActivateExclusivePanel(PanelType.Login);
            }
        }

        void IEventListener<OnUserLoginSuccessOpenMainPanel>.HandleEvent(OnUserLoginSuccessOpenMainPanel message)
        {
            if (gameObject.activeInHierarchy)
            {
                GuiManager.Instance.ActivateExclusivePanel(PanelType.MainPanel, PanelType.MenuPanel);
            }
        }

        private IEnumerator DelayedOpen()
        {
            yield return null; // Wait for another frame

            // The later checks run inside callbacks, where the connection may have changed since
            // this one. Each step therefore checks it again and falls back to offline login.
            if (DataManager.Instance.VerifyInternetConnection())
            {
                CheckRegion(
                    () =>
                    {
                        // We get the region to know if we should use U.S or European tabs
                        if (DataManager.Instance.VerifyInternetConnection())
                        {
                            Debug.Log(" #### GET VERSION NUMBER " + Utilities.Utilities.GetVersionNumber());
                            DataManager.Instance.IsAboveMinimumRunningVersion(
                                Utilities.Utilities.GetVersionNumber(),
                                p_isValid =>
                                {
                                    // False means the running version is below the minimum. The
                                    // login panel opens, and the force-update panel is shown on
                                    // top of it.
                                    if (p_isValid)
                                    {
                                        if (DataManager.Instance.VerifyInternetConnection())
                                        {
                                            string email;
                                            string password;
                                            SocialNetwork network;
                                            // AutoLoginData.Get reports through its return value
                                            // whether saved credentials exist. When they exist,
                                            // the login result arrives later through the two
                                            // handled events.
                                            if (AutoLoginData.Get(out email, out password, out network))
                                            {
                                                EventBus.Instance.PostEvent(new OnRequestAutoLogin
                                                {
                                                    Email = email,
                                                    Password = password,
                                                    WhichNetwork = network
                                                });
                                            }
                                            else
                                            {
                                                // With no saved credentials, the login panel opens
                                                // with its jingle flag set.
                                                GuiManager.Instance.GetPanel<LoginPanel>(PanelType.Login).ShouldTriggerJingleOnOpen = true;
                                                GuiManager.Instance.ActivateExclusivePanel(PanelType.Login);
                                            }
                                        }
                                        else
                                        {
                                            PostEvent(new OnRequestOfflineLogin());
                                        }
                                    }
                                    else
                                    {
                                        GuiManager.Instance.GetPanel<LoginPanel>(PanelType.Login).ShouldTriggerJingleOnOpen = true;
                                        GuiManager.Instance.ActivateExclusivePanel(PanelType.Login);
                                        ForceUpdatePanel.Show();
                                    }
                                });
                        }
                        else
                        {
                            PostEvent(new OnRequestOfflineLogin());
                        }
                    }
                );
            }
            else
            {
                PostEvent(new OnRequestOfflineLogin());
            }
        }


        private void CheckRegion(Action p_finishCheckCallback)
        {
            // An empty stored region means none has been saved yet, so the region is fetched once.
            // On later opens the saved value lets the callback run at once.
            if (PlayerPreferencesManager.GetLastUserRegion() == "")
            {
                DataManager.Instance.GetUserRegion(
                    (p_sucess, p_region) =>
                    {
                        // The region is saved and the callback runs whatever p_sucess reports. A
                        // failed lookup still continues the login flow and stores whatever
                        // p_region holds.
                        PlayerPreferencesManager.SetLastUserRegion(p_region);
                        p_finishCheckCallback.Invoke();
                    });
            }
            else
            {
                p_finishCheckCallback.Invoke();
            }
        }
    }
}
