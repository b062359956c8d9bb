/*
 * Shows a title and body message, then closes in two phases. A press or escape starts the close
 * animation. When OnAnimationClosed runs after that, the panel is deactivated and the callback
 * given to Show runs once. The isHiding flag links the two phases. It keeps repeated presses from
 * restarting the animation and makes OnAnimationClosed do nothing unless a close was started.
 */
using briraTix.Dalnodex.Utilities;
using briraTix.Dalnodex.Enum;
using UnityEngine.UI;
using UnityEngine;
using System;

namespace briraTix.Dalnodex.Ui
{
    public class FraudPanel : BasePanel, EscapePossibleInterface
    {
        [SerializeField]
        private Text BodyText;
        [SerializeField]
        private Text TitleText;

        private Action SelectionAction;
        /// <summary>
        /// True from the start of the close cross-fade until OnAnimationClosed deactivates the
        /// panel.
        /// </summary>
        private bool isHiding;

        public static void Show (string title = null, string body = null, Action callback = null) 
        {
            FraudPanel panel = MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<FraudPanel>( PanelType.Fraud );
            if (panel != null)
            {
                panel.Setup(title, body, callback);
                MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel( true, PanelType.Fraud );
            }
        }
        #region " Buttons "
        private void TriggerCallback ()
        {
            // Process the callback if it exists.
            if (null != SelectionAction)
            {
                SelectionAction(); // Execute function and set to null.
            }

            // Cleared even when no callback was set, so a later close with no new Setup runs
            // nothing.
            SelectionAction = null;
        }


        public void ButtonPressed()
        {
            ClosePopup();
        }

        public void Escape()
        {
            ButtonPressed();
        }
        #endregion

        /// <summary>
        /// Replaces any callback from an earlier Show that was not yet triggered.
        /// </summary>
        public void Setup (string title, string body, Action callback = null)
        {
            TitleText.text = title;
            BodyText.text = body;
            SelectionAction = callback;
        }

        #region Animation Callers
        public override void Open()
        {
            base.Open();
            AudioManager.PlaySFX(Sounds.WindowOpen);
            GetComponent<Animator>().Play("Open");
        }

        private void ClosePopup()
        {
            // A second press during the cross-fade is ignored, so the close sound plays only once
            // per close.
            if(!isHiding)
            {
                isHiding = true;
                AudioManager.PlaySFX(Sounds.WindowClose);
                GetComponent<Animator>().CrossFade("Close", 0.1f);
            }
        }
        #endregion

        #region Animation Callbacks

        public void OnAnimationOpened()
        {
        }
        
        public void OnAnimationClosed()
        {
            if(isHiding)
            {
                MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(false, Type);
                // The flag is reset before the callback runs, so a callback that reopens the panel
                // can close it again normally.
                isHiding = false;
                TriggerCallback();
            }
        }
        #endregion
        
    }
}
