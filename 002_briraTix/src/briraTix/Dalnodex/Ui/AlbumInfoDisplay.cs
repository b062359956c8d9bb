/*
 * Adds the release year and a like toggle to the album cell, and always recycles into the
 * album-info pool instead of the inherited poolType.
 */
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
	public class AlbumInfoDisplay : AlbumDisplay
	{
		[UnityEngine.SerializeField] private Text yearText;

		[UnityEngine.SerializeField]
		private ToggleGameObjectButton likeButton;

		protected override void Initialize()
		{
			base.Initialize();
			
			// A year string of "0" is shown as blank.
			if (albumInfo.AlbumYear != "0")
			{
				yearText.text = albumInfo.AlbumYear;
			}
			else
			{
				yearText.text = "";
			}
		}

		public void ToogleFavorite(bool favorite)
		{
			likeButton.SetToggle(favorite);
		}

		public override void Recycle()
		{
			ClearData();
			PoolManager.instance.Recycle(PoolManager.PoolType.ALBUM_INFO_DISPLAY, gameObject);
		}
	}
}
