/*
 * A modal panel that, once shown, opens the store link when its button is pressed and ignores
 * escape, so it stays up.
 */
using briraTix.Dalnodex.Utilities;
using briraTix.Dalnodex.Enum;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
    public class ForceUpdatePanel : ModalPanel
    {
        public static void Show () 
        {
            ForceUpdatePanel panel = MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<ForceUpdatePanel>( PanelType.ForceUpdate );
            // If GuiManager has no panel for this type, nothing is activated and no error is
            // raised.
            if (panel != null)
            {
                MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel( true, PanelType.ForceUpdate );
            }
        }

        public override void ButtonPressed()
        {
            Application.OpenURL(Utilities.Utilities.GetStoreLink());
        }

        public override void Escape()
        {
            // Prevent to close this popup.
        }
    }
}
