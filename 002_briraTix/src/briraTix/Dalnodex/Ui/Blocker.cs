using System;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
    /// <summary>
    /// Full-screen cover that stops input while a request runs, with a line of text and, when given
    /// an action, a cancel button. onChangedBlocker hears each time it goes up or down.
    /// </summary>
    public class Blocker : MonoBehaviourSingleton<Blocker>
    {
        private const string SyncText = "Syncing";

        [SerializeField] private GameObject blockerObject;
        [SerializeField] private Text blockerText;
        [SerializeField] private Button cancelButton;

        public Action<bool> onChangedBlocker;

        /// <summary>
        /// A null text shows the cover with no text.
        /// </summary>
        public void Show(string text, Action onCancel = null)
        {
            blockerText.text = text ?? string.Empty;
            EnableCancelButton(onCancel);
            SetBlockerActive(true);
        }

        public void Hide()
        {
            EnableCancelButton(null);
            SetBlockerActive(false);
        }

        public bool IsActive()
        {
            return blockerObject.activeSelf;
        }

        /// <summary>
        /// Covers the screen while the user's data syncs, and takes the cover away when it ends.
        /// </summary>
        public void SetSyncBlocker(bool active)
        {
            if (active)
            {
                Show(SyncText);
            }
            else
            {
                Hide();
            }
        }

        /// <summary>
        /// Shows the cancel button running the action, or hides it for a null action.
        /// </summary>
        public void EnableCancelButton(Action onCancel)
        {
            cancelButton.onClick.RemoveAllListeners();
            cancelButton.gameObject.SetActive(onCancel != null);
            if (onCancel != null)
            {
                cancelButton.onClick.AddListener(() => onCancel());
            }
        }

        private void SetBlockerActive(bool active)
        {
            bool changed = blockerObject.activeSelf != active;
            blockerObject.SetActive(active);
            if (changed)
            {
                onChangedBlocker?.Invoke(active);
            }
        }
    }
}
