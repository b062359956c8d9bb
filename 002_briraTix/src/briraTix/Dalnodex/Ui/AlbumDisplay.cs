/*
 * Fills a pooled list cell with one album. Initialize copies the AlbumInfo from the cell data into
 * the title, artist and cover image, and both RefreshCellView and every Update frame ask again for
 * the cover if it is not loaded yet.
 */
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
    public class AlbumDisplay : DisplayObject
	{
		[SerializeField] private Text titleText;
		[SerializeField] private Text artistText;
		[SerializeField] private ImageDisplayComponent imageDisplay;

		protected AlbumInfo albumInfo;

		[SerializeField] private PoolManager.PoolType poolType;

		protected override void Initialize()
		{
			base.Initialize();

			albumInfo = (AlbumInfo)Data.ObjectData;
			titleText.text = albumInfo.AlbumName;
			artistText.text = albumInfo.Artist;
			imageDisplay.Initialize(albumInfo?.AlbumCoverURL);
		}

		public override void RefreshCellView()
		{
			base.RefreshCellView();
			CheckImage();
		}

		private void Update()
		{
			CheckImage();
		}

		private void CheckImage()
		{
			imageDisplay.LoadThumbnailIfStillNotLoaded(albumInfo?.AlbumCoverURL);
		}

		public override void ClearData()
		{
			base.ClearData();
			albumInfo = null;
		}

		public override void Recycle()
		{
			// Data is cleared before the object returns to the pool named by poolType, so a reused
			// cell carries no album.
			ClearData();
			PoolManager.instance.Recycle(poolType, gameObject);
		}
	}
}
