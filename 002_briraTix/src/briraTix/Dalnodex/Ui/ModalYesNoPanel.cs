/*
 * Shows a modal yes/no question and reports the answer to a one-shot callback after the close
 * animation ends. Show fills the labels and activates the panel. A button press or Escape records
 * the choice and starts the close animation. OnAnimationClosed then deactivates the panel and
 * fires the callback.
 */
using System;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui {
	public class ModalYesNoPanel : BasePanel, EscapePossibleInterface {
		[SerializeField] private Text bodyLabel;

		private Action<bool> callback;

		[SerializeField] private Text noLabel;

		[SerializeField] private Text titleLabel;

		[SerializeField] private Text yesLabel;

		/// <summary>
		/// Answer recorded by ButtonPressed and read by TriggerCallback once the close animation
		/// ends.
		/// </summary>
		private bool callbackYes;
		private bool isHiding;

		public static void Show(string title = null, string body = null, string yes = null, string no = null, Action<bool> callback = null) {
			ModalYesNoPanel panel = MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<ModalYesNoPanel>(PanelType.ModalYesNoPanel);

			if (panel != null) {
				panel.Setup(title, body, yes, no, callback);
				MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(true, PanelType.ModalYesNoPanel);
			}
		}

		private void TriggerCallback() {
			if (callback != null) {
				callback(callbackYes);
			}

			// Clearing the callback means each Show is answered at most once.
			callback = null;
		}

		public void ButtonPressed(bool yes) {
			callbackYes = yes;
			ClosePopup();
		}

		public void Escape() {
			ButtonPressed(false);
		}

		private void Setup(string title, string body, string yes, string no, Action<bool> callback) {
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

			// Only null falls back to the default texts; an empty string leaves the button label
			// blank.
			yesLabel.text = yes ?? "Yes";
			noLabel.text = no ?? "Cancel";

			this.callback = callback;
		}

		public override void Open() {
			base.Open();
			AudioManager.PlaySFX(Sounds.WindowOpen);

			var anim = GetComponent<Animator>();
			anim.Play("Open");
		}

		private void ClosePopup() {
			// Repeated presses during the close animation do not restart the animation or its
			// sound. ButtonPressed has already overwritten callbackYes with the latest answer by
			// then.
			if (isHiding) {
				return;
			}

			isHiding = true;
			AudioManager.PlaySFX(Sounds.WindowClose);
			var anim = GetComponent<Animator>();
			anim.CrossFade("Close", 0.1f);
		}

		public void OnAnimationOpened() {
		}

		public void OnAnimationClosed() {
			if (isHiding) {
				MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(false, PanelType.ModalYesNoPanel);
				isHiding = false;
				TriggerCallback();
			}
		}
	}
}
