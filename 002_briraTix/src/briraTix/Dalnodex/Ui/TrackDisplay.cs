/*
 * Shows one album track in a list cell. Initialize reads a TrackSong from the cell data, writes
 * its number and song name, shows the premium marker and passes the song to the favorite
 * component. Recycle returns the object to the album-track pool.
 */
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
	public class TrackDisplay : DisplayObject
	{
		[SerializeField] private Text trackNumber;
		[SerializeField] private Text textName;
		[SerializeField] private GameObject premiumMarker;
		[SerializeField] private FavoriteDisplayComponent favoriteSongDisplay;

		[SerializeField] private TrackSong currentTrack;

		protected override void Initialize()
		{
			base.Initialize();
			currentTrack = (TrackSong)Data.ObjectData;
			// Track 3, for example, shows as "3.".
			trackNumber.text = currentTrack.TrackNumber + ".";
			textName.text = currentTrack.Song.SongInfo.SongName;
			favoriteSongDisplay.Initialize(currentTrack.Song);
			premiumMarker.SetActive(currentTrack.Song.SongInfo.IsPremium);
		}

		public override void ClearData()
		{
			base.ClearData();
			textName.text = string.Empty;
			trackNumber.text = string.Empty;
			currentTrack = null;
		}

		public void ToggleFavorite(bool favorite)
		{
			favoriteSongDisplay.SetFavorite(favorite);
		}

		public override void Recycle()
		{
			base.Recycle();
			PoolManager.instance.Recycle(PoolManager.PoolType.ALBUM_TRACK_DISPLAY, gameObject);
		}
	}
}
