/*
 * Login panel that relays login and onboarding events from the event bus to its OnboardingPage and
 * handles escape, audio and connection changes around it. Setup subscribes it to the bus; each
 * handler forwards only while the panel is active in the hierarchy, so events arriving while it is
 * hidden are dropped. Open sets the region visuals and can start a jingle one frame later, and
 * Close stops and unloads that jingle.
 */
using UnityEngine;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Events;
using System.Collections;
using UnityEngine.SceneManagement;
using briraTix.Dalnodex.Utilities;
using briraTix.Dalnodex.Ui;

namespace briraTix.Dalnodex.Ui {
    /// <summary>
    /// Gui panel for logging in. 
    /// </summary>
    public class LoginPanel : BasePanel, IEventListener<OnNewUserRequest>, IEventListener<OnUserLoginSuccess>, IEventListener<OnUserLoginFailure>,
        IEventListener<OnSendDisplayableMessage>, IEventListener<OnSendNewUserNameQuality>,
        EscapePossibleInterface, InternetConnectionPanelInterface
    {
        [SerializeField]
        private OnboardingPage onboardingPage;

        #region BasePanel implementation
        public override void Setup() {
            base.Setup ();

            EventBus.Instance.Subscribe(this);
        }

        /// <summary>
        /// Set from outside before Open; when true, Open plays the jingle.
        /// </summary>
        public bool ShouldTriggerJingleOnOpen { get; set; }

        public void BackButtonPressed() {

        }

        public void OpenSearchPanel() {
            MonoBehaviourSingleton<GuiManager>.Instance.ActivateExclusivePanel(PanelType.MainPanel, PanelType.MenuPanel);
        }

        public void Escape() {
            if(gameObject.activeInHierarchy) {
                // An open sliding onboarding screen takes the escape first; only otherwise is the
                // exit confirmation shown.
                if(onboardingPage.IsAnySlidingScreenOpen()) {
                    onboardingPage.Escape();
                }
                else {
                    ModalYesNoPanel.Show("Exit?", "Would you like to exit Manoké?", "Yes", "Cancel", ExitApplication);
                }
            }
        }

        #endregion

        #region Escape Methods

        /// <summary>
        /// Callback of the yes/no modal; preferences are saved before quitting so pending changes
        /// are written.
        /// </summary>
        private void ExitApplication(bool yes) {
            if(yes) {
                PlayerPrefs.Save();
                Application.Quit();
            }
        }

        #endregion

        #region IEventListener Implementation
        /// <summary>
        /// Explicit interface implementations keep the five HandleEvent overloads apart, one per
        /// event type.
        /// </summary>
        void IEventListener<OnNewUserRequest>.HandleEvent(OnNewUserRequest message) {
            if(gameObject.activeInHierarchy) {
                onboardingPage.NewUserRequest(message);
            }
        }

        void IEventListener<OnSendDisplayableMessage>.HandleEvent(OnSendDisplayableMessage message) {
            if(gameObject.activeInHierarchy) {
                onboardingPage.SendDisplayabeMessage(message);
            }
        }

        void IEventListener<OnSendNewUserNameQuality>.HandleEvent(OnSendNewUserNameQuality message) {
            if(gameObject.activeInHierarchy) {
                onboardingPage.UserNameQuality(message);
            }
        }

        void IEventListener<OnUserLoginFailure>.HandleEvent(OnUserLoginFailure message) {
            if(gameObject.activeInHierarchy) {
                onboardingPage.LoginFailure(message);
            }
        }

        void IEventListener<OnUserLoginSuccess>.HandleEvent(OnUserLoginSuccess message) {
            if(gameObject.activeInHierarchy) {
                onboardingPage.LoginSuccess(message);
            }
        }

        #endregion

        public override void Open() {
            base.Open();

            // Region visuals come from the last user region stored by PlayerPreferencesManager.
            onboardingPage.SetVisualBasedOnRegion(PlayerPreferencesManager.GetLastUserRegion());

            if (ShouldTriggerJingleOnOpen) {
                StartCoroutine(PlayJingle());
            }
        }

        public override void Close() {
            // Pause and rewind the jingle music before moving to the next panel
            AudioManager.StopSong(true, () => {
                // Unloading happens in the callback handed to StopSong, not right after the call.
                AudioManager.UnloadSound(Sounds.Jingle);
            }
            );

            base.Close();
        }

        /// <summary>
        /// Waits one frame (yield return null) so the song starts on the frame after Open.
        /// </summary>
        private IEnumerator PlayJingle() {
            yield return null;

            AudioManager.PlaySong(Sounds.Jingle, false, true);
        }

        /// <summary>
        /// Connection changes go straight to the onboarding page, even while this panel is
        /// inactive.
        /// </summary>
        public void InternetConnectionStatusChanged(bool p_isInternetUp) {
            onboardingPage.InternetConnectionStatusChanged(p_isInternetUp);
        }


    }
}
