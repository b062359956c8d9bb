/*
 * Shows and flips the favorite flag of one UserSong, which Initialize must be given first. Each
 * click inverts the song's flag, plays the matching sound, updates the toggle and posts an
 * OnRequestChangeFavorite event carrying the song.
 */
using JetBrains.Annotations;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
	public class FavoriteDisplayComponent : MonoBehaviour
	{
		[SerializeField]
		private ToggleGameObjectButton likeButton;

		private UserSong currentUserSong;


		public void Initialize(UserSong userSong)
		{
			currentUserSong = userSong;
			likeButton.SetToggle(currentUserSong.FavoriteFlag);
		}

		public void SetFavorite(bool flag)
		{
			likeButton.SetToggle(currentUserSong.FavoriteFlag);
		}

		[UsedImplicitly]
		public void FavoriteToggleClicked()
		{
			currentUserSong.FavoriteFlag = !currentUserSong.FavoriteFlag;
			AudioManager.PlaySFX(currentUserSong.FavoriteFlag ? Sounds.Favorite : Sounds.Unfavorite);
			likeButton.SetToggle(currentUserSong.FavoriteFlag);

			OnRequestChangeFavorite onRequestChangeFavorite = new OnRequestChangeFavorite
			{
				Song = currentUserSong
			};

			// The event is posted after the local flag and the toggle have already changed.
			EventBus.Instance.PostEvent(onRequestChangeFavorite);
		}
	}
}
