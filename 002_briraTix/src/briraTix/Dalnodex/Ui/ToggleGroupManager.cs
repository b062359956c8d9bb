using System;
using System.Collections.Generic;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
    /// <summary>
    /// A row of tab buttons, one per display group: pressing one turns it on and the others off,
    /// and reports the group's ID through OnPressedButton.
    /// </summary>
    public class ToggleGroupManager : MonoBehaviour
    {
        [Serializable]
        public class ToggleGroup
        {
            public string GroupID;
            public ToggleButton Button;
        }

        [SerializeField]
        private List<ToggleGroup> toggleGroups;

        public Action<string> OnPressedButton;

        private Transform startParent;

        /// <summary>
        /// The parent the row had when first initialized, where it goes back while not shown.
        /// </summary>
        public Transform GetStartParent()
        {
            return startParent;
        }

        public void Clear()
        {
            toggleGroups.ForEach(group => group.Button.onClick.RemoveAllListeners());
            OnPressedButton = null;
        }

        /// <summary>
        /// Wires the buttons and turns the first group on.
        /// </summary>
        public void InitializeGroupManager()
        {
            if (startParent == null)
            {
                startParent = transform.parent;
            }
            toggleGroups.ForEach(group => group.Button.onClick.AddListener(() => PressButton(group)));
            if (toggleGroups.Count > 0)
            {
                SetToggles(toggleGroups[0]);
            }
        }

        private void PressButton(ToggleGroup pressedGroup)
        {
            SetToggles(pressedGroup);
            OnPressedButton?.Invoke(pressedGroup.GroupID);
        }

        private void SetToggles(ToggleGroup groupOn)
        {
            toggleGroups.ForEach(group => group.Button.SetToggle(group == groupOn));
        }
    }
}
