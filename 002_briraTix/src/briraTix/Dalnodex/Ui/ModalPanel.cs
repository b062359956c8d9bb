/*
 * Simple modal with a title, a body and a callback; static Show looks up the panel, fills it and
 * activates it. Closing takes two steps: a press starts the close animation, then the animation
 * event OnAnimationClosed deactivates the panel and fires the callback once.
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
	public class ModalPanel : BasePanel, EscapePossibleInterface
	{
		[SerializeField]
		private Text BodyText;

		private Action SelectionAction;

		[SerializeField]
		private Text TitleText;

		/// <summary>
		/// Keeps a second press from restarting the close animation; it is cleared only when the
		/// close animation reports back.
		/// </summary>
		private bool isHiding;

		public static void Show(string title = null, string body = null, Action callback = null)
		{
			ModalPanel panel = GuiManager.Instance.GetPanel<ModalPanel>(PanelType.ModalPanel);
			if (panel != null)
			{
				panel.Setup(title, body, callback);
				GuiManager.Instance.ActivatePanel(activate: true, PanelType.ModalPanel);
			}
		}

		private void TriggerCallback()
		{
			SelectionAction?.Invoke();
			// Clearing the callback means it fires at most once per Setup.
			SelectionAction = null;
		}

		public virtual void ButtonPressed()
		{
			ClosePopup();
		}

		public virtual void Escape()
		{
			ButtonPressed();
		}

		public void Setup(string title, string body, Action callback = null)
		{
			// Each text field is null-checked, so a subclass or prefab without one still works.
			if (TitleText != null)
			{
				TitleText.text = title;
			}
			if (BodyText != null)
			{
				BodyText.text = body;
			}
			SelectionAction = callback;
		}

		public override void Open()
		{
			base.Open();
			AudioManager.PlaySFX(Sounds.WindowOpen);
			// Needs an Animator on the same GameObject with "Open" and "Close" states; the "Close"
			// state must raise OnAnimationClosed.
			GetComponent<Animator>().Play("Open");
		}

		private void ClosePopup()
		{
			if (!isHiding)
			{
				isHiding = true;
				AudioManager.PlaySFX(Sounds.WindowClose);
				GetComponent<Animator>().CrossFade("Close", 0.1f);
			}
		}

		public void OnAnimationOpened()
		{
		}

		public void OnAnimationClosed()
		{
			if (isHiding)
			{
				GuiManager.Instance.ActivatePanel(activate: false, Type);
				isHiding = false;
				TriggerCallback();
			}
		}
	}
}
