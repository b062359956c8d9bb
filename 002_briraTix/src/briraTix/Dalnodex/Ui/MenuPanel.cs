/*
 * Runs the top header bar: it sets the title text, switches between the search and menu buttons,
 * and forwards back, search and profile presses to GuiManager. Losing internet makes the menu
 * button non-interactive and passes the loss on to GuiManager.
 */
using Facebook.Unity;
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
	public class MenuPanel : BasePanel, InternetConnectionPanelInterface
	{
		/// <summary>
		/// Fallback title used when AdjustHeading receives null or empty text.
		/// </summary>
		private static readonly string DalnodexHeaderDefaultString = "manoké";

		[SerializeField]
		private Image MenuButtonImage;

		[SerializeField]
		private Text MenuHeaderText;

		[SerializeField]
		private GameObject SearchButtonGO;

		[SerializeField]
		private GameObject MenuButtonGO;

		/// <summary>
		/// Invoked after every heading change, whether the given text or the fallback was applied.
		/// </summary>
		[SerializeField]
		public Action onHeaderChanged;

		public void AdjustHeading(string p_headerString)
		{
			if (string.IsNullOrEmpty(p_headerString))
			{
				MenuHeaderText.text = DalnodexHeaderDefaultString;
			}
			else
			{
				MenuHeaderText.text = p_headerString;
			}
			onHeaderChanged?.Invoke();
		}

		public void EnableBackButton(bool TorF)
		{
			SearchButtonGO.SetActive(TorF);
			// The menu button shows only when the search button is hidden and the internet is up;
			// offline with false, both buttons end up hidden.
			MenuButtonGO.SetActive(!TorF && GuiManager.Instance.IsInternetUp);
		}

		public void LostInternetConnection()
		{
			GuiManager.Instance.LostInternetConnection();
		}

		public void BackButtonPressed()
		{
			GuiManager.Instance.OnBackButton();
		}

		public void LoadSearchPanel()
		{
			GuiManager.Instance.ActivateEscape();
		}

		public void AnimationFinishedAdjustColor()
		{
			MenuButtonImage.SetAllDirty();
		}

		public void InternetConnectionStatusChanged(bool p_isInternetUp)
		{
			// Assumes a Button component on the menu button's GameObject.
			MenuButtonGO.GetComponent<Button>().interactable = p_isInternetUp;
			if (!p_isInternetUp)
			{
				LostInternetConnection();
			}
		}

		public void Profile()
		{
			// The back button is enabled before the user panel is opened.
			EnableBackButton(TorF: true);
			GuiManager.Instance.ActivateExclusivePanel(PanelType.UserPanel, PanelType.MenuPanel);
		}
	}
}
