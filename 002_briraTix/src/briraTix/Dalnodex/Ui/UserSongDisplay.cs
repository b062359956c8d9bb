/*
 * Extends the song cell for a user's own song with lesson status flags, a favorite toggle, a
 * downloaded marker and dimming. Initialize takes the UserSong from the cell data and runs
 * Configurate. Configurate looks up the song's local file path, fills the texts, sets the row
 * alpha and uses the mask options to pick which columns show. The image and favorite components
 * are set up last.
 */
using System.IO;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
	public class UserSongDisplay : SongInfoDisplay
	{
		private const float DeactivatedAlpha = 0.3f;

		[SerializeField] private GameObject lessonColumn;

		[SerializeField] private GameObject downloadedColumn;

		[SerializeField] private ToggleGameObjectButton lessonFlagButton;

		[SerializeField] private ToggleGameObjectButton isAssignedFlagButton;

		[SerializeField] private ToggleGameObjectButton isReviewedFlagButton;

		[SerializeField] private FavoriteDisplayComponent favoriteSongDisplayComponent;

		private UserSong currentUserSong;

		protected override void Initialize()
		{
			currentUserSong = (UserSong) Data.ObjectData;
			// currentSongInfo is taken from the UserSong here so that GetAlbumUrl has a song to
			// read.
			currentSongInfo = currentUserSong.SongInfo;
			Configurate(currentUserSong, Data.ParentGroup.MaskOptions);
			imageDisplayComponent.Initialize(GetAlbumUrl());
			favoriteSongDisplayComponent.Initialize(currentUserSong);
		}

		public override void ClearData()
		{
			base.ClearData();
			currentUserSong = null;
		}

		public override void Recycle()
		{
			ClearData();
			PoolManager.instance.Recycle(PoolManager.PoolType.USER_SONG_DISPLAY, gameObject);
		}

		protected override void Configurate(object p_song, CreationOptionsMasked.CreationOptionsMaskedEnum maskedCreationOptions)
		{
			currentUserSong = (UserSong)p_song;
			// The path is looked up again on every configure. HasLocalFilePath later checks it on
			// disk, both for the downloaded column and for offline dimming.
			currentUserSong.LocalFilePath = DataManager.Instance.GetUserSongFilePath(currentUserSong);
			currentSongInfo = currentUserSong.SongInfo;

			title.text = currentSongInfo.SongName;
			artist.text = currentSongInfo.Artist;
			premiumMarker.SetActive(currentSongInfo.IsPremium);

			// Lesson songs keep the artist text as given, even when it is empty. Other songs fall
			// back to MusicDirector and then to "N/A".
			if (!currentSongInfo.IsLessonFlag)
			{
				if (string.IsNullOrEmpty(artist.text))
					artist.text = currentSongInfo.MusicDirector;

				if (string.IsNullOrEmpty(artist.text))
				{
					artist.text = "N/A";
				}
			}

			useAlbumURI = (maskedCreationOptions & CreationOptionsMasked.CreationOptionsMaskedEnum.UseFullAlbumURI) == CreationOptionsMasked.CreationOptionsMaskedEnum.UseFullAlbumURI;

			UpdateSongDisplayAlpha();
			UpdateMaskCreationOptions(maskedCreationOptions);
		}

		private void UpdateMaskCreationOptions(CreationOptionsMasked.CreationOptionsMaskedEnum maskedCreationOptions)
		{
			// Lesson mode applies when the mask equals LessonSong exactly or the song has the
			// lesson flag, and it hides the favorite toggle. Otherwise the favorite toggle shows
			// unless the UserSongShouldntShowPurchasedOrFavorite bit is set.
			if (maskedCreationOptions == CreationOptionsMasked.CreationOptionsMaskedEnum.LessonSong ||
			    currentSongInfo.IsLessonFlag)
			{
				favoriteSongDisplayComponent.gameObject.SetActive(false);
				lessonColumn.SetActive(true);
				UpdateLessonIsCompleted();
				UpdateLessonIsReviewed();
			}
			else
			{
				lessonColumn.SetActive(false);
				favoriteSongDisplayComponent.gameObject.SetActive((maskedCreationOptions & CreationOptionsMasked.CreationOptionsMaskedEnum.UserSongShouldntShowPurchasedOrFavorite) == 0);
			}

			downloadedColumn.SetActive(HasLocalFilePath());
		}

		private bool HasLocalFilePath()
		{
			return (!string.IsNullOrEmpty(currentUserSong.LocalFilePath)
					&& File.Exists(currentUserSong.LocalFilePath));
		}

		private void UpdateSongDisplayAlpha()
		{
			// Online, or with the file on disk, the row follows the song's enabled flag. Offline
			// without the file, it is dimmed to 0.3 alpha.
			if (DataManager.Instance.IsInternetConnected
				|| HasLocalFilePath())
			{
				ToggleEnabled(currentUserSong.enabled);
			}
			else
			{
				ToggleEnabled(false);
			}
		}

		public void UpdateLessonIsCompleted()
		{
			lessonFlagButton.SetToggle(currentUserSong.isCompleted);

			// A completed lesson always shows as not assigned, while an open one shows its
			// isAssigned flag.
			if (currentUserSong.isCompleted == false)
			{
				UpdateLessonIsAssgined(true);
			}
			else
			{
				UpdateLessonIsAssgined(false);
			}
		}
		
		public void UpdateLessonIsAssgined(bool set)
		{
			if (set == true)
			{
				isAssignedFlagButton.SetToggle(currentUserSong.isAssigned);
			}
			else
			{
				isAssignedFlagButton.SetToggle(false);
			}
		}
		
		public void UpdateLessonIsReviewed()
		{
			isReviewedFlagButton.SetToggle(currentUserSong.isReviewed);
			
			// The reviewed toggle can be clicked only once the lesson has been reviewed.
			if (currentUserSong.isReviewed == false)
			{
				isReviewedFlagButton.interactable = false;
			}
			else
			{
				isReviewedFlagButton.interactable = true;
			}
		}

		public void ShowReviewComment()
		{
			ModalPanel.Show("Reviewer Comments", currentUserSong.feedback, null);
		}

		public void ToggleEnabled(bool enabled)
		{
			canvasGroup.alpha = enabled ? 1f : DeactivatedAlpha;
		}

		public void ToggleFavorite(bool favorite)
		{
			favoriteSongDisplayComponent.SetFavorite(favorite);
		}
	}
}
