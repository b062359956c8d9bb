/*
 * Shows a modal progress panel with an optional title and body, a fill bar and a percentage label,
 * all driven through static methods. Each static entry point looks up the panel from the GUI
 * manager the first time and caches it in a static field. SetProgress writes the bar and label at
 * once. SetProgressFromAnotherThread only stores the value and a dirty flag, and Update applies
 * them on the main thread. Hide goes through ClosePopup and OnAnimationClosed to deactivate the
 * panel.
 */
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui {
	public class ModalProgressPanel : BasePanel, EscapePossibleInterface {
		/// <summary>
		/// Cached instance shared by all static calls. It stays null until the GUI manager returns
		/// a panel, and until then those calls do nothing.
		/// </summary>
		private static ModalProgressPanel panel;

		[SerializeField] private Text bodyLabel;

		[SerializeField] private Image progressBar;

		[SerializeField] private Text progressLabel;

		[SerializeField] private Text titleLabel;

		/// <summary>
		/// Set by background-thread updates and cleared by Update, which is the only place those
		/// values reach the UI.
		/// </summary>
		private bool isDirty;

		private float nextValue;

		private bool isHiding;

		public void Escape() {
		}

		public static void Hide() {
			if (ModalProgressPanel.panel == null) {
				ModalProgressPanel.panel = MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<ModalProgressPanel>(PanelType.ModalProgress);
			}
			if (ModalProgressPanel.panel != null) {
				ModalProgressPanel.panel.ClosePopup();
			}
		}

		public static void SetProgress(float t) {
			if (ModalProgressPanel.panel == null) {
				ModalProgressPanel.panel = MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<ModalProgressPanel>(PanelType.ModalProgress);
			}
			if (ModalProgressPanel.panel != null) {
				t = Mathf.Clamp01(t);
				// Clearing the flag drops any pending background value, so a later Update cannot
				// overwrite this newer one. Example: t = 0.456 gives fill 0.456 and
				// RoundToInt(45.6) = 46, shown as "46%".
				ModalProgressPanel.panel.isDirty = false;
				ModalProgressPanel.panel.nextValue = t;
				ModalProgressPanel.panel.progressBar.fillAmount = t;
				ModalProgressPanel.panel.progressLabel.text = Mathf.RoundToInt(t * 100f) + "%";
			}
		}

		public static void SetProgressFromAnotherThread(float t) {
			if (ModalProgressPanel.panel == null) {
				ModalProgressPanel.panel = MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<ModalProgressPanel>(PanelType.ModalProgress);
			}
			if (ModalProgressPanel.panel != null) {
				t = Mathf.Clamp01(t);
				ModalProgressPanel.panel.nextValue = t;
				ModalProgressPanel.panel.isDirty = true;
			}
		}

		public static void Show(string title = null, string body = null) {
			if (ModalProgressPanel.panel == null) {
				ModalProgressPanel.panel = MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<ModalProgressPanel>(PanelType.ModalProgress);
			}

			if (ModalProgressPanel.panel != null) {
				ModalProgressPanel.panel.Setup(title, body);
				MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(true, PanelType.ModalProgress);
			}
		}

		private void Update() {
			if (isDirty) {
				isDirty = false;
				float value = nextValue;
				panel.progressBar.fillAmount = value;
				panel.progressLabel.text = Mathf.RoundToInt(value * 100) + "%";
			}
		}

		private void Setup(string title, string body) {
			if (!string.IsNullOrEmpty(title)) {
				titleLabel.text = title;
				titleLabel.gameObject.SetActive(true);
			} else {
				titleLabel.gameObject.SetActive(false);
			}

			if (!string.IsNullOrEmpty(body)) {
				bodyLabel.text = body;
				bodyLabel.gameObject.SetActive(true);
			} else {
				bodyLabel.gameObject.SetActive(false);
			}
		}

		public override void Open() {
			base.Open();
		}

		private void ClosePopup() {
			if (isHiding) {
				return;
			}
			isHiding = true;
			OnAnimationClosed();
		}

		public void OnAnimationOpened() {
		}

		public void OnAnimationClosed() {
			if (isHiding) {
				MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(false, PanelType.ModalProgress);
				isHiding = false;
			}
		}
	}
}
