/*
 * Shows a popup of pooled toggle buttons, one for each key of a caller-supplied dictionary that
 * maps language to selected, and keeps that dictionary and the buttons' visual states in step as
 * the user clicks. Show must run first. It requires an "All" key, keeps the caller's dictionary
 * reference, and builds the buttons in key order, so list positions match key order. Each button
 * reports clicks to HandleLanguageSelected, which edits that same dictionary in place; while All
 * is on, every other language is marked true and shown as forced. Close passes the edited
 * dictionary to the caller's callback and then clears the buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace briraTix.Dalnodex.Ui
{
	public class LanguagePopup : ModalPanel
	{
		#region PrivateMembers
		/// <summary>
		/// Dictionary key and button label for the entry standing for every language; Show indexes
		/// it directly, so the dictionary must contain it.
		/// </summary>
		private const string ALL = "All";


		[UnityEngine.SerializeField]
		private UnityEngine.Transform
			languagesGroup;

		/// <summary>
		/// Filled by Show in dictionary key order, so index 1 holds the button for the second key,
		/// which HandleLanguageSelected relies on.
		/// </summary>
		private List<LanguageButton> ListOfLanguageButtons = new List<LanguageButton>();
		/// <summary>
		/// Same instance the caller passed to Show, so every edit here is already visible to the
		/// caller before Close runs.
		/// </summary>
		private Dictionary<string, bool> dictOfSelectedUserLanguages = new Dictionary<string, bool>();

		private System.Action<System.Collections.Generic.Dictionary<string, bool>> ClosePopupCallback;
		#endregion

		#region PublicMethods
		public void Show(Dictionary<string, bool> dictOfSelectedLanguages, System.Action<System.Collections.Generic.Dictionary<string, bool>> OnClosePopUpCallback)
		{
			this.dictOfSelectedUserLanguages = dictOfSelectedLanguages;
			// Throws KeyNotFoundException when the dictionary has no "All" key. When All is on,
			// every language is set true first so the buttons below come up forced.
			if (dictOfSelectedUserLanguages[ALL])
			{
				MarkAllLanguages();
			}
			this.ClosePopupCallback = OnClosePopUpCallback;
			for (var i = 0; i < this.dictOfSelectedUserLanguages.Keys.Count; i++)
			{
				var languageName = this.dictOfSelectedUserLanguages.Keys.ElementAt(i);
				var buttonState = GetCurrentStateForButtonLanguage(languageName);
				var languageButtonObject = PoolManager.instance.Spawn(PoolManager.PoolType.LANGUAGE_BUTTON);
				languageButtonObject.GetComponent<UnityEngine.RectTransform>().localScale = new UnityEngine.Vector3(1f, 1f, 1f);
				languageButtonObject.GetComponent<UnityEngine.RectTransform>().localPosition = UnityEngine.Vector3.zero;

				var configLanguageButtom = languageButtonObject.GetComponent<LanguageButton>();
				configLanguageButtom.Setup(languageName, buttonState, HandleLanguageSelected, this.languagesGroup);
				this.ListOfLanguageButtons.Add(configLanguageButtom);
			}
		}
		#endregion

		#region PrivateMethods
		/// <summary>
		/// Non-All languages are FORCED_SELECTED while All is on, SELECTED when only their own flag
		/// is true, and UNSELECT otherwise; All itself is never forced. Example: {All:true,
		/// English:true} gives English FORCED_SELECTED and All SELECTED.
		/// </summary>
		private LanguageButton.ButtonStateType GetCurrentStateForButtonLanguage(string languageName)
		{
			if (this.dictOfSelectedUserLanguages[languageName] && languageName != "All" && this.dictOfSelectedUserLanguages[ALL])
				return LanguageButton.ButtonStateType.FORCED_SELECTED;
			else if (this.dictOfSelectedUserLanguages[languageName])
				return LanguageButton.ButtonStateType.SELECTED;
			return LanguageButton.ButtonStateType.UNSELECT;
		}

		private void MarkAllLanguages()
		{
			// Keys are copied to a list first so the dictionary is not being enumerated while its
			// values are written.
			foreach (var key in new List<string>(this.dictOfSelectedUserLanguages.Keys))
			{
				this.dictOfSelectedUserLanguages[key] = true;
			}
		}

		/// <summary>
		/// currentButtonState is the state the clicked button now reports. The branches are tested
		/// in order, and every branch except the first returns.
		/// </summary>
		private void HandleLanguageSelected(string selectedLanguage, LanguageButton.ButtonStateType currentButtonState)
		{
			// Turning All off collapses the selection to the second button's language only. This
			// branch does not return, but none of the later conditions match an UNSELECT on All,
			// so nothing else runs.
			if (currentButtonState == LanguageButton.ButtonStateType.UNSELECT && selectedLanguage == ALL)
			{
				this.dictOfSelectedUserLanguages[ALL] = false;
				this.ListOfLanguageButtons.FirstOrDefault(s => s.SongLanguage == "All").ChangeButtonState(LanguageButton.ButtonStateType.UNSELECT);
				this.ListOfLanguageButtons[1].ChangeButtonState(LanguageButton.ButtonStateType.SELECTED);
				this.dictOfSelectedUserLanguages[this.ListOfLanguageButtons[1].SongLanguage] = true;
				this.ListOfLanguageButtons.Skip(2).ToList().ForEach(language =>
				{
					language.ChangeButtonState(LanguageButton.ButtonStateType.UNSELECT);
					this.dictOfSelectedUserLanguages[language.SongLanguage] = false;
				});
			}

			// Any SELECTED click while All is on ends All mode: every button and flag is cleared
			// and only the clicked language is set. Because this check comes first, the All branch
			// below runs only when All was off.
			if (currentButtonState == LanguageButton.ButtonStateType.SELECTED && this.dictOfSelectedUserLanguages[ALL])
			{
				this.dictOfSelectedUserLanguages[ALL] = false;
				this.ListOfLanguageButtons.FirstOrDefault(s => s.SongLanguage == "All").ChangeButtonState(LanguageButton.ButtonStateType.UNSELECT);
				this.ListOfLanguageButtons.ToList().ForEach(language =>
				{
					language.ChangeButtonState(LanguageButton.ButtonStateType.UNSELECT);
					this.dictOfSelectedUserLanguages[language.SongLanguage] = false;
				});
				this.ListOfLanguageButtons.FirstOrDefault(s => s.SongLanguage == selectedLanguage).ChangeButtonState(LanguageButton.ButtonStateType.SELECTED);
				this.dictOfSelectedUserLanguages[selectedLanguage] = true;
				return;
			}

			if (currentButtonState == LanguageButton.ButtonStateType.SELECTED && selectedLanguage == ALL)
			{
				MarkAllLanguages();
				this.ListOfLanguageButtons.ForEach(language =>
				{
					if (language.SongLanguage == "All")
						language.ChangeButtonState(LanguageButton.ButtonStateType.SELECTED);
					else
						language.ChangeButtonState(LanguageButton.ButtonStateType.FORCED_SELECTED);
				});
				return;
			}

			if (currentButtonState == LanguageButton.ButtonStateType.UNSELECT && selectedLanguage != ALL)
			{

				// Deselecting the last selected language would leave nothing chosen, so the popup
				// falls back to All. Example: with {All:false, English:true, French:false},
				// clicking English off finds one true value, English, so every flag becomes true.
				if (this.dictOfSelectedUserLanguages.Count(s => s.Value) == 1 && this.dictOfSelectedUserLanguages[selectedLanguage])
				{
					MarkAllLanguages();
					this.ListOfLanguageButtons.ForEach(language =>
					{
						if (language.SongLanguage == "All")
							language.ChangeButtonState(LanguageButton.ButtonStateType.SELECTED);
						else
							language.ChangeButtonState(LanguageButton.ButtonStateType.FORCED_SELECTED);
					});
					return;
				}

				// Another language is still selected, so this one can simply be cleared.
				if (this.dictOfSelectedUserLanguages.Any(s => s.Value && s.Key != selectedLanguage))
				{
					this.dictOfSelectedUserLanguages[selectedLanguage] = false;
					ListOfLanguageButtons.FirstOrDefault(f => f.SongLanguage == selectedLanguage).ChangeButtonState(LanguageButton.ButtonStateType.UNSELECT);
					return;
				}

				// Reached only when no flag is true, so the clicked language is selected rather
				// than leaving the selection empty.
				this.dictOfSelectedUserLanguages[selectedLanguage] = true;
				ListOfLanguageButtons.FirstOrDefault(f => f.SongLanguage == selectedLanguage).ChangeButtonState(LanguageButton.ButtonStateType.SELECTED);
				return;
			}

			if (currentButtonState == LanguageButton.ButtonStateType.SELECTED && selectedLanguage != ALL)
			{
				this.dictOfSelectedUserLanguages[selectedLanguage] = true;
				ListOfLanguageButtons.FirstOrDefault(f => f.SongLanguage == selectedLanguage).ChangeButtonState(LanguageButton.ButtonStateType.SELECTED);
				return;
			}
		}

		/// <summary>
		/// Hands the edited dictionary to the caller before the buttons are cleared and the panel
		/// closes.
		/// </summary>
		public override void Close()
		{
			if (this.ClosePopupCallback != null)
			{
				this.ClosePopupCallback.Invoke(this.dictOfSelectedUserLanguages);
			}
			this.ClearLanguageButtons();
			base.Close();
		}

		/// <summary>
		/// Calls ClearButton on each button and then empties the list, so the next Show starts with
		/// no buttons left over.
		/// </summary>
		private void ClearLanguageButtons()
		{
			ListOfLanguageButtons.ForEach(btn =>
			{
				btn.ClearButton();
			});
			this.ListOfLanguageButtons.Clear();
		}
		#endregion
	}

}
