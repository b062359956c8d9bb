/*
 * Yes/no dialog with a checkbox: Setup fills the texts and stores a callback, and tapping the
 * checkbox flips a mark. A yes or no press passes both the answer and the mark to the callback,
 * then deactivates the panel.
 */
using System;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

namespace briraTix.Dalnodex.Ui
{
	public class ModalCheckBoxYesNoPanel : ModalPanel
	{
		[SerializeField]
		private Text titleText;

		[SerializeField]
		private Text bodyText;

		[SerializeField]
		private Text checkboxText;

		[SerializeField]
		private Text noText;

		[SerializeField]
		private Text yesText;

		[SerializeField]
		private Image checkBoxOnImage;

		/// <summary>
		/// Setup does not reset this, so the mark carries over between uses; Setup only syncs the
		/// image to it.
		/// </summary>
		private bool isCheckBoxMarked;

		private Action<bool, bool> onSelectionAction;

		public void CheckmarkboxPressed()
		{
			isCheckBoxMarked = !isCheckBoxMarked;
			checkBoxOnImage.enabled = isCheckBoxMarked;
		}

		/// <summary>
		/// The callback runs before the panel is deactivated and skips the close animation. This
		/// overload does not replace the base parameterless ButtonPressed, which the inherited
		/// Escape still calls without invoking onSelectionAction.
		/// </summary>
		public void ButtonPressed(bool pressed)
		{
			onSelectionAction?.Invoke(pressed, isCheckBoxMarked);
			GuiManager.Instance.ActivatePanel(activate: false, Type);
		}

		public void Setup(string title, string body, string checkboxText, string noText, string yesText, Action<bool, bool> onSelectionActionCallback)
		{
			titleText.text = title;
			bodyText.text = body;
			this.noText.text = noText;
			this.yesText.text = yesText;
			this.checkboxText.text = checkboxText;
			onSelectionAction = onSelectionActionCallback;
			checkBoxOnImage.enabled = isCheckBoxMarked;
		}
	}
}
