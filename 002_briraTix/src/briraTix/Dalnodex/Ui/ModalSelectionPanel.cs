/*
 * Shows a modal with a title, a body, one button and a dropdown, and reports the chosen option's
 * index to a callback when the button is pressed.
 */
using System;
using System.Collections.Generic;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui {
	public class ModalSelectionPanel : BasePanel {
        /// <summary>
        /// Replaces all dropdown options with p_options, so the index later passed to the callback
        /// is a zero-based position in that list.
        /// </summary>
        public void Setup(string p_title, string p_body, string p_button, List<string> p_options, Action<int> p_selectionAction) {
            TitleText.text = p_title;
            BodyText.text = p_body;
            ButtonText.text = p_button;
            SelectionAction = p_selectionAction;

            Dropdown.ClearOptions();
            Dropdown.AddOptions(p_options);
        }
        
        public void ButtonPressed()
        {
            SelectionAction(Dropdown.value);
            MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(false, PanelType.ModalSelectionPanel);
        }

        private Action<int> SelectionAction;

        [SerializeField] private Text TitleText;
        [SerializeField] private Text BodyText;
        [SerializeField] private Text ButtonText;
        [SerializeField] private Dropdown Dropdown;
    }
}
