/*
 * Runs the change-password form. Setup subscribes the panel to the event bus and builds one
 * request object that every submit reuses, and Open clears all three fields and the error text and
 * then focuses the current password. DataUpdated checks the new and re-entered passwords as the
 * user types. ContinueButtonPressed fills the request and posts it. The back button and escape
 * both go through Exit, which shows the user and menu panels.
 */
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace briraTix.Dalnodex.Ui
{
	public class ChangePasswordPanel : BasePanel, EscapePossibleInterface
	{
		[SerializeField] private InputField CurrentPasswordInput;
		[SerializeField] private InputField NewPasswordInput;
		[SerializeField] private InputField ReenterNewPasswordInput;
		[SerializeField] private GameObject ErrorGO;
		[SerializeField] private GameObject ContinueButtonGO;
		[SerializeField] private GameObject PasswordIsAcceptableCheck;
		[SerializeField] private GameObject PasswordIsNotAcceptableX;
		[SerializeField] private ModalSelectionPanel ModalSelectionPanel;

		private OnRequestChangeEmailPassword OnRequestChangeEmailPassword;

		private static readonly string PasswordsMustMatchError = "Passwords must match.";

		public override void Setup()
		{
			base.Setup();
			Type = Enum.PanelType.ChangePasswordPanel;
			Events.EventBus.Instance.Subscribe(this);
			// Setup has to run before ContinueButtonPressed, which writes into this object.
			OnRequestChangeEmailPassword = new OnRequestChangeEmailPassword();
		}

		public override void Open()
		{
			base.Open();
			CurrentPasswordInput.text = string.Empty;
			NewPasswordInput.text = string.Empty;
			ReenterNewPasswordInput.text = string.Empty;
			ErrorGO.GetComponent<Text>().text = string.Empty;
			CurrentPasswordInput.ActivateInputField();
		}

		public void DataUpdated()
		{
			// The error shows only when both new-password fields hold text and differ. If the new
			// field is empty, the error is left as it was.
			if (!string.IsNullOrEmpty(NewPasswordInput.text))
			{
				if (!string.IsNullOrEmpty(ReenterNewPasswordInput.text) &&
				    !ReenterNewPasswordInput.text.Equals(NewPasswordInput.text))
				{
					ErrorGO.GetComponent<Text>().text = PasswordsMustMatchError;
					ErrorGO.SetActive(true);
				}
				else
				{
					ErrorGO.SetActive(false);
				}
			}

			// Continue appears only when both fields match and are non-empty. For example, "abc"
			// and "abc" show it, while "abc" and "ab", or two empty fields, hide it.
			ContinueButtonGO.SetActive(ReenterNewPasswordInput.text.Equals(NewPasswordInput.text) &&
			                           !string.IsNullOrEmpty(NewPasswordInput.text));
		}

		public void ContinueButtonPressed()
		{
			OnRequestChangeEmailPassword.CurrentPassword = CurrentPasswordInput.text;
			// The re-entered text is sent as the new password, and it equals the new field
			// whenever Continue is visible.
			OnRequestChangeEmailPassword.NewPassword = ReenterNewPasswordInput.text;
			PostEvent(OnRequestChangeEmailPassword);
			AudioManager.PlaySFX(Sounds.TurnOn);
		}

		public void BackButtonPressed()
		{
			Debug.Log("DEBUG BACKBUTTON PRESSED");
			Exit();
		}

		public void Escape()
		{
			Debug.Log("DEBUG ESCAPE PRESSED");
			Exit();
		}

		private void Exit()
		{
			MonoBehaviourSingleton<GuiManager>.Instance.ActivateExclusivePanel(Enum.PanelType.UserPanel, Enum.PanelType.MenuPanel);
		}
	}
}
