/*
 * Profile panel that shows account details, auto-login, cache and sync controls, and weekly play
 * statistics. Open clears the statistics area, fills in name, email and option visibility from
 * preferences and the user profile, and posts a request for song statistics.
 * InitializeSongsStatistics reads the weeks stored on the user profile, sorts them and shows one.
 * The previous and next buttons move currentWeek through userWeeksList and keep the buttons'
 * interactable state matched to its bounds. The remaining public methods are button handlers that
 * post events or switch panels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using briraTix.Login;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
	public class UserPanel : BasePanel, EscapePossibleInterface
	{
		private static readonly string UserPanelHeader = "Profile";
		
#pragma warning disable 0649
		[SerializeField] private SubscriptionProfileView SubscriptionView;
		[SerializeField]
		private Text UserNameText;
		[SerializeField]
		private Text UserEmailText;
		[SerializeField]
		private Image UserProfileImage;

		[SerializeField]
		private GameObject CheckedImage;
		[SerializeField]
		private GameObject ChancelledImage;
		[SerializeField]
		private GameObject ChangePasswordGameObject;
		[SerializeField]
		private GameObject AutoLoginGameObject;
		[SerializeField]
		private GameObject LegalGameObject;
		
		[SerializeField]
		private Text LogOutInText;
		
		
		
		
		
		
		/* Statistics components/properties */
		[SerializeField] private WeekInfo weekInfo;
		[SerializeField] private TopicInfo topicInfo;
		[SerializeField] private GameObject badge;

		[SerializeField] private Text weekStartDateText;
		[SerializeField] private Text weekEndDateText;
		[SerializeField] private Text totalTimeText;
		[SerializeField] private Text previousBestText;
		
		[SerializeField] private Button previousWeekButton;
		[SerializeField] private Button nextWeekButton;
		[SerializeField] private Button exportCSV;

#pragma warning restore 0649
		
		
		/* Current week that is displayed */
		private int currentWeek;
		/* List of users weeks containing all songs played  */
		private List<WeekStatusData> userWeeksList = new List<WeekStatusData>();
		
		public override void Setup()
		{
			base.Setup();
			EventBus.Instance.Subscribe(this);

			// Add navigation button listeners
			previousWeekButton.onClick.AddListener(GoToPreviousWeek);
			nextWeekButton.onClick.AddListener(GoToNextWeek);
			exportCSV.onClick.AddListener(ExportCSV);
		}

		public override void Open()
		{
			base.Open();
			LoadingOverlay.Instance.Hide("", "Searching");
			LoadingOverlay.Instance.Hide("", "Loading");
			ResetStatisticsData();
			RecycleStatistics(true);
			

			// The two images act as a checkbox. The cancelled image shows when UserLoggedOut is
			// set, and the checked image shows otherwise. ToggleAutoLogin flips the same flag and
			// the same images.
			ChancelledImage.SetActive(PlayerPreferencesManager.UserLoggedOut);
			CheckedImage.SetActive(!PlayerPreferencesManager.UserLoggedOut);
			
			GuiManager.Instance.GetPanel<MenuPanel>(PanelType.MenuPanel).AdjustHeading(UserPanelHeader);

			// Password change is offered only for accounts that did not log in through a social
			// network, and only while the internet is up.
			ChangePasswordGameObject.SetActive(PlayerPreferencesManager.LastLoginSocialNetwork == SocialNetwork.NONE
				&& GuiManager.Instance.IsInternetUp);
			LegalGameObject.SetActive(GuiManager.Instance.IsInternetUp);

			// Name and email stay empty when no user is logged in. A Facebook login shows a fixed
			// message in place of the email.
			UserNameText.text = LoginInterface.Instance.UserLoggedIn
				? $"{GuiManager.Instance.UserProfile.FirstName} {GuiManager.Instance.UserProfile.LastName}"
				: string.Empty;
			UserEmailText.text = string.Empty;


			if (LoginInterface.Instance.UserLoggedIn)
			{
				if (PlayerPreferencesManager.LastLoginSocialNetwork == SocialNetwork.FACEBOOK)
				{
					UserEmailText.text = "Logged in with Facebook";
				}
				else
				{
					UserEmailText.text = GuiManager.Instance.UserProfile.Email;
				}
			}

			CheckSyncStatisticsStatus();
			SubscriptionView.UpdateSubscriptionStatus(GuiManager.Instance.UserProfile);
		}

		/// <summary>
		/// Clears the labels and hides the week and topic views. clearColors is passed on to
		/// topicInfo and is true only when called from Open.
		/// </summary>
		private void RecycleStatistics(bool clearColors = false)
		{
			weekStartDateText.text = "";
			weekEndDateText.text = "";
			totalTimeText.text = "0";
			previousBestText.text = "0";
			badge.SetActive(false);
			
			weekInfo.gameObject.SetActive(false);
			topicInfo.gameObject.SetActive(false);
			
			weekInfo.Recycle();
			topicInfo.RecycleAndCleanColors(clearColors);
		}

		private void ResetStatisticsData()
		{
			RecycleStatistics();
			// After a reset only the previous button is active. This matches
			// InitializeSongsStatistics, which starts at the last index, where there is no next
			// week.
			nextWeekButton.interactable = false;
			previousWeekButton.interactable = true;
		}

		private void CheckSyncStatisticsStatus()
		{
			PostEvent(new OnRequestUserSongsStatistics());
		} 

		public void InitializeSongsStatistics()
		{
			userWeeksList.Clear();

			RecycleStatistics();

			// The list is sorted by WeekID from highest to lowest, and the start index is the last
			// one. For WeekIDs 7, 8 and 9 the list is 9, 8, 7 and index 2, so week 7 is shown
			// first.
			userWeeksList = GuiManager.Instance.UserProfile.UserSongsStatisticsStatus.OrderByDescending(f => f.WeekID).ToList();

			// With no weeks, the statistics area stays cleared and currentWeek keeps its old
			// value.
			if (userWeeksList == null || userWeeksList.Count == 0)
			{
				return;
			}

			currentWeek = userWeeksList.Count - 1; 
			GoToWeek(currentWeek);
		}

		
		/* Selection of week from list */
		private void GoToPreviousWeek()
		{
			// The index moves down toward 0. With 3 weeks and currentWeek 2, one press gives 1 and
			// leaves both buttons active. A second press gives 0 and disables previous.
			if (currentWeek > 0)
			{
				currentWeek--;
				nextWeekButton.interactable = true;
				previousWeekButton.interactable = currentWeek > 0;
				GoToWeek(currentWeek);
			}
		}
    
		private void GoToNextWeek()
		{
			// The index moves up to Count - 1, where next is disabled. With 3 weeks, going from 1
			// to 2 turns next off.
			if (currentWeek < userWeeksList.Count - 1)
			{
				currentWeek++;
				previousWeekButton.interactable = true;    
				nextWeekButton.interactable = currentWeek < userWeeksList.Count - 1;
				GoToWeek(currentWeek);
			}
		}
		
		
		/* Go to a specific week (from week index) */
		private void GoToWeek(int weekIndex)
		{
			// Each week is drawn on freshly recycled views, so nothing from the previously shown
			// week remains.
			RecycleStatistics();
			weekStartDateText.text = userWeeksList[weekIndex].WeekStartDate.ToString("MMM dd yyyy");
			weekEndDateText.text = userWeeksList[weekIndex].WeekEndDate.ToString("MMM dd yyyy");
			
			// Times of zero or less show "0". Positive times are formatted by
			// SplitTimeInHourAndMinute.
			totalTimeText.text = userWeeksList[weekIndex].TotalTime > 0 ? Utilities.Utilities.SplitTimeInHourAndMinute(userWeeksList[weekIndex].TotalTime) : "0";
			previousBestText.text = userWeeksList[weekIndex].PreviousBestTime > 0 ? Utilities.Utilities.SplitTimeInHourAndMinute(userWeeksList[weekIndex].PreviousBestTime) : "0";
			badge.SetActive(userWeeksList[weekIndex].Badge);
			
			weekInfo.InitializeWeekTable(userWeeksList[weekIndex]);
			// The week table is filled even for a week with no time, but it is shown only when
			// TotalTime is positive.
			weekInfo.gameObject.SetActive(userWeeksList[weekIndex].TotalTime > 0);

			// The topic view is shown only when the week lists at least one topic.
			if (userWeeksList[weekIndex].ListOfTopicsData.Count == 0)
			{
				topicInfo.gameObject.SetActive(false);
				return;
			}
			
			topicInfo.gameObject.SetActive(true);
			topicInfo.InitializeTopicInformations(userWeeksList[weekIndex]);
		}
        
		private void ExportCSV()
		{
				
			// In offline mode the button does nothing.
			if (!DataManager.Instance.OfflineMode)
			{
				// The blocker is shown before the request, and SetSyncBlocker(false) is called in
				// the callback whether the export succeeded or failed.
				MonoBehaviourSingleton<Blocker>.Instance.Show("Getting data", null);
				DataManager.Instance.GetUserStatsCSV(
					MonoBehaviourSingleton<GuiManager>.Instance.UserProfile,
					(success, path) =>
					{
						MonoBehaviourSingleton<Blocker>.Instance.SetSyncBlocker(false);
						if (success == true)
						{
							var message = "Export Stats!";
							var subject = "Export";                        
							
							// On success, the returned path is passed to ShareFile.Share with a
							// fixed subject and message.
							ShareFile.Share(path, subject, message);
							Debug.Log(" ExportCSV: return from DM with CSV path  Success " + path);
						}
						else
						{
							Debug.Log(" ExportCSV: return from DM with CSV path Failure  ");
						}
					});
			}
		}

		public void Escape()
		{
			GuiManager.Instance.ActivateExclusivePanel(PanelType.MainPanel, PanelType.MenuPanel);
		}

		public void AssignUserImage(Texture2D p_userImage)
		{
			UserProfileImage.sprite = Sprite.Create(
				p_userImage, 
				new Rect(0, 0, p_userImage.width, p_userImage.height), 
				new Vector2(0.5f, 0.5f));
		}

		[UsedImplicitly] 
		public void LogoutButton()
		{
			PostEvent(new OnRequestLogout());
			// HasDisplayedFraudulentPanelAlready is cleared on logout, so its value does not carry
			// over to the next login.
			GuiManager.Instance.HasDisplayedFraudulentPanelAlready = false;
			GuiManager.Instance.ActivateExclusivePanel(PanelType.Login);
		}

		[UsedImplicitly]
		public void ChangePasswordButton()
		{
			GuiManager.Instance.ActivateExclusivePanel(PanelType.ChangePasswordPanel, PanelType.MenuPanel);
		}

		[UsedImplicitly]
		public void ToggleAutoLogin()
		{
			PlayerPreferencesManager.UserLoggedOut = !PlayerPreferencesManager.UserLoggedOut;
			
			ChancelledImage.SetActive(PlayerPreferencesManager.UserLoggedOut);
			CheckedImage.SetActive(!PlayerPreferencesManager.UserLoggedOut);
			
		}

		[UsedImplicitly]
		public void ButtonClearCache()
		{
			ModalYesNoPanel.Show("Clear Cache", "Are you sure you want to clear the application cache?", "Yes", "No", 
				yes =>
				{
					// Only a yes answer clears the cache and shows the confirmation.
					if (yes)
					{
						CacheClearer.Run();
						ModalPanel.Show("Clear Cache","Application cache was cleared!",null);
					}
				});
		}

		[UsedImplicitly]
		public void LegalButton()
		{
			// The legal text request is posted before the legal panel opens.
			PostEvent(new OnRequestLegalTextId());
			GuiManager.Instance.ActivateExclusivePanel(PanelType.LegalPanel, PanelType.MenuPanel);
		}

		[UsedImplicitly]
		public void RequestSync()
		{
			PostEvent(new OnRequestSyncData());
		}
	}
}
