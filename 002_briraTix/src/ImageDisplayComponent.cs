using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using briraTix.Dalnodex.Ui;

/// <summary>
/// This is an image component that will load images on demand
/// and be placed on a recycle object in lists
/// </summary>
public class ImageDisplayComponent : MonoBehaviour
{
	/// <summary>
	/// NOT_LOADED means a load may start, LOADING blocks duplicate requests, and LOADED keeps the
	/// texture until Clear or a lost texture.
	/// </summary>
	public enum ImageLoadingState
	{
		NOT_LOADED,
		LOADING,
		LOADED
	}

	[SerializeField]
	private RectTransform rectTransform;
	
	[SerializeField]
	private RawImage thumbnail;
	
	[SerializeField]
	private Image noThumbnail;
	
	private string currentURL;


	private ImageLoadingState loadingState;
	
	//--------------------------------------------------------------------
	private void OnDestroy()
	{
		Clear();
	}
	
	//--------------------------------------------------------------------
	public void Initialize(string imageURL)
	{
		// The state is always reset, so the next LoadThumbnailIfStillNotLoaded call requests the
		// image again, even for the same URL.
		loadingState = ImageLoadingState.NOT_LOADED;

		// Optimization to clear when needed
		// Just don't clear the image if the new URL is the same as the current 
		// image as a small optimization
		if(string.IsNullOrEmpty(imageURL) || imageURL != currentURL)
		{
			Clear();
		}
	}
	
	//--------------------------------------------------------------------
	private void Clear()
	{
		loadingState = ImageLoadingState.NOT_LOADED;
		thumbnail.texture = null;
		noThumbnail.enabled = true;
		thumbnail.enabled = false;
	}

	//--------------------------------------------------------------------
	public void LoadThumbnailIfStillNotLoaded(string imageURL) {

		// if it is loaded but texture is null for some reason - try loading again
		if (loadingState == ImageLoadingState.LOADED && thumbnail.texture == null)
		{
			loadingState = ImageLoadingState.NOT_LOADED;
		}

		if (loadingState != ImageLoadingState.NOT_LOADED || string.IsNullOrEmpty(imageURL))
		{
			return;
		}

		// The URL is recorded before the request starts, so a reply for an older URL fails the
		// match in HandleDownloadCompleted and is dropped.
		currentURL = imageURL;
		loadingState = ImageLoadingState.LOADING;

		ThumbnailCache.Load(imageURL, (Texture2D newTexture) => 
		{
			HandleDownloadCompleted(imageURL, newTexture);
		});
	}

	//--------------------------------------------------------------------
	private void HandleDownloadCompleted(string imageURL, Texture newTexture)
	{
		// if null, we failed, to move back to not loaded state so
		// we can try again later
		if (newTexture == null)
		{
			// The state goes back to NOT_LOADED even if the URL has changed since; with polling
			// callers this means the next check starts a new load.
			loadingState = ImageLoadingState.NOT_LOADED;
			return;
		}

		// Replies for a URL this cell no longer shows are ignored, so a recycled cell never shows
		// the previous item's image.
		if (imageURL == currentURL)
		{
			loadingState = ImageLoadingState.LOADED;
			
			thumbnail.texture = newTexture;
			noThumbnail.enabled = (newTexture == null);
			thumbnail.enabled = (newTexture != null);
		}
	}
}
