/*
 * Fills a pooled list cell from a SongInfo. Initialize takes the song from the cell data, and
 * Configurate then sets the title, artist, premium marker and gray-out colors, and uses the
 * group's mask options to decide whether to use the full album art URL. The image component then
 * loads that URL. RefreshCellView and every Update frame ask again for the image if it is not
 * loaded yet. ClearData blanks the texts, and Recycle returns the object to the song-info pool.
 */
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
	public class SongInfoDisplay : DisplayObject
	{
		[SerializeField] protected Text title;
		[SerializeField] protected Text artist;
		[SerializeField] protected GameObject premiumMarker;
		[SerializeField] protected CanvasGroup canvasGroup;

		[SerializeField] protected ImageDisplayComponent imageDisplayComponent;

		protected SongInfo currentSongInfo;

		protected bool useAlbumURI = false;

		public override void Recycle()
		{
			base.Recycle();
			PoolManager.instance.Recycle(PoolManager.PoolType.SONG_INFO_DISPLAY, gameObject);
		}

		public override void ClearData()
		{
			title.text = string.Empty;
			artist.text = string.Empty;
			currentSongInfo = null;
		}

		protected override void Initialize()
		{
			base.Initialize();
			currentSongInfo = (SongInfo)Data.ObjectData;
			Configurate(currentSongInfo, Data.ParentGroup.MaskOptions);
			imageDisplayComponent.Initialize(GetAlbumUrl());
		}

		public override void RefreshCellView()
		{
			base.RefreshCellView();
			CheckImage();
		}

		protected virtual void Update()
		{
			CheckImage();
		}

		protected string GetAlbumUrl()
		{
			// The full AlbumArtUrl is used only when the mask sets UseFullAlbumURI and the URL is
			// non-empty. In every other case the thumbnail URI is used.
			return !useAlbumURI || string.IsNullOrEmpty(currentSongInfo.AlbumArtUrl) ? currentSongInfo.AlbumArtThumbnailURI : currentSongInfo.AlbumArtUrl;
		}

		private void CheckImage()
		{
			imageDisplayComponent.LoadThumbnailIfStillNotLoaded(GetAlbumUrl());
		}

		protected virtual void Configurate(object p_song, CreationOptionsMasked.CreationOptionsMaskedEnum maskedCreationOptions)
		{
			currentSongInfo = (SongInfo)p_song;
			title.text = currentSongInfo.SongName;
			artist.text = currentSongInfo.Artist;
			premiumMarker.SetActive(currentSongInfo.IsPremium);

			// The artist falls back to MusicDirector, and to "N/A" when both are empty.
			if (string.IsNullOrEmpty(artist.text))
				artist.text = currentSongInfo.MusicDirector;

			if (string.IsNullOrEmpty(artist.text))
			{
				artist.text = "N/A";
			}

			// A premium song is grayed out when the user profile reports no premium access for the
			// current internet state.
			var grayOut = currentSongInfo.IsPremium && !GuiManager.Instance.UserProfile.HasAcessToPremiumSongs(GuiManager.Instance.IsInternetUp);
			artist.color = grayOut ? Color.gray : Color.black;
			title.color = grayOut ? Color.gray : Color.black;

			useAlbumURI = (maskedCreationOptions & CreationOptionsMasked.CreationOptionsMaskedEnum.UseFullAlbumURI) == CreationOptionsMasked.CreationOptionsMaskedEnum.UseFullAlbumURI;
		}
	}
}
