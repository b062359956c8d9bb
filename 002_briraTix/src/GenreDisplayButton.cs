/*
 * Shows one genre in a pooled list. Initialize names the object and label after the genre and
 * hands the cover URL to the image component. CheckImage, run from RefreshCellView and every
 * Update, then asks that component to start a load, which it does only while nothing is loaded or
 * loading. ClearData drops the genre, so later checks pass a null URL and load nothing.
 */
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A display object for a genre.
/// </summary>
public class GenreDisplayButton : DisplayObject
{
    #region INSPECTOR

    [SerializeField]
    private Text genreNameText;

    [SerializeField]
    protected ImageDisplayComponent imageDisplayComponent;

    #endregion

    #region VARS

    private GenreDisplayData genre;

    #endregion

    #region METHODS

    protected override void Initialize()
    {
        base.Initialize();
        genre = (GenreDisplayData)Data.ObjectData;

        gameObject.name = genre.GenreName;
        genreNameText.text = genre.GenreName;

        imageDisplayComponent.Initialize(genre?.CoverImgUrl);
    }

    public override void RefreshCellView()
    {
        base.RefreshCellView();
        CheckImage();
    }

    private void CheckImage()
    {
        var imageUrl = genre?.CoverImgUrl;
        imageDisplayComponent.LoadThumbnailIfStillNotLoaded(imageUrl);
    }

    protected virtual void Update()
    {
        CheckImage();
    }

    public override void Recycle()
    {
        base.Recycle();
        PoolManager.instance.Recycle(PoolManager.PoolType.GENRE_DISPLAY_OBJECT_BUTTON, gameObject);
    }

    public override void ClearData()
    {
        base.ClearData();
        genre = null;
    }

    #endregion
}
