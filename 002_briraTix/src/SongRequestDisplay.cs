/*
 * Shows one song request in a pooled list. Initialize passes the request and its group's mask
 * options to Configurate, which fills the title, the counts, an age or artist line, the requested
 * state, a one-time fade-in and a producer in-progress mask. Album art loads through
 * ThumbnailCache, and the callback compares the title captured at load time with the current one
 * so that a reused object keeps its own art. ClearData blanks the texts and images for reuse.
 */
using System;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;
using static briraTix.Dalnodex.Enum.CreationOptionsMasked;
using briraTix.Dalnodex.Ui;

public class SongRequestDisplay : DisplayObject
{
    #region INSPECTOR
	//--------------------------------------------------------------------
	[SerializeField]
	private Text Title;

	//--------------------------------------------------------------------
	[SerializeField]
	private Text Artist;

	//--------------------------------------------------------------------
	[SerializeField]
	protected RawImage Thumbnail;

	[SerializeField]
	private Texture2D defaultTexture;

	[SerializeField]
	protected GameObject NoThumbnail;

	[SerializeField]
	protected GameObject EditingMask;

	[SerializeField]
	private Text RequestCount;
	
	[SerializeField]
	private Text RequestCountPlusOne;

	[SerializeField]
	private GameObject IsRequestingGO;
	
	[SerializeField]
	private GameObject AddToRequestGO;

    #endregion

	#region METHODS

	public SongRequest currentSongRequest;

	//--------------------------------------------------------------------
	public override void Recycle()
	{
		base.Recycle();
		PoolManager.instance.Recycle(PoolManager.PoolType.SONG_REQUEST_DISPLAY, gameObject);
	}

	//--------------------------------------------------------------------
	public override void ClearData()
	{
		Title.text = string.Empty;
		Artist.text = string.Empty;
		RequestCount.text = string.Empty;
		RequestCountPlusOne.text = string.Empty;
		currentSongRequest = null;
		Thumbnail.texture = null;
		NoThumbnail.gameObject.SetActive(true);
		Thumbnail.gameObject.SetActive(false);
		EditingMask.SetActive(false);
	}

	//--------------------------------------------------------------------
	protected override void Initialize()
	{
		base.Initialize();
		currentSongRequest = (SongRequest)Data.ObjectData;
		Configurate(currentSongRequest, Data.ParentGroup.MaskOptions);
	}

	//--------------------------------------------------------------------
	public void Configurate(SongRequest p_songRequest,
		CreationOptionsMaskedEnum MaskedCreationOptions)
	{
		// Every later step reads currentSongRequest, so it is stored before anything else.
		this.currentSongRequest = p_songRequest;

		this.Title.text = currentSongRequest.SongName;
		this.RequestCount.text = currentSongRequest.RequestCount.ToString();

		if (!string.IsNullOrEmpty(currentSongRequest.AlbumArtUrl))
		{
			LoadThumbnailIfStillNotLoaded();
		}
		else
		{
			// Without an art URL, the default texture is assigned and no load starts, and the
			// Thumbnail and NoThumbnail objects keep their current active state.
			texture = defaultTexture;
			Thumbnail.texture = texture;
		}

		// RequestCountPlusOne shows the total including this user. A user who already requested
		// sees the count itself; otherwise the count is shown plus one, for example 4 becomes 5.
		if (currentSongRequest.CurrentUserRequested)
		{
			RequestCountPlusOne.text = currentSongRequest.RequestCount.ToString();
		}
		else
		{
			RequestCountPlusOne.text = (currentSongRequest.RequestCount + 1).ToString();
		}

		// The age option is a single flag test on the mask, so other set bits don't affect it.
		// When the flag is off, the artist name is shown instead.
		if ((MaskedCreationOptions & CreationOptionsMaskedEnum.SongRequestDisplayAgeDays)
			== CreationOptionsMaskedEnum.SongRequestDisplayAgeDays)
		{
			int daysSinceRequest = p_songRequest.DaysSinseRequest;
			// Ages use integer division: 10 days gives "10 days ago", 20 gives 20 / 7 = "2 weeks
			// ago", and 75 gives 75 / 30 = "2 months ago".
			if (daysSinceRequest < DaysInTwoWeeks)
			{
				Artist.text = daysSinceRequest + DaysAgoStringPost;
			}
			else if (daysSinceRequest < DaysInTwoMonths)
			{
				Artist.text = (daysSinceRequest / DaysInOneWeek) + WeeksAgoStringPost;
			}
			else
			{
				Artist.text = (daysSinceRequest / DaysInOneMonth) + MonthsAgoStringPost;
			}
		}
		else
		{
			Artist.text = currentSongRequest.SongArtist;
		}
		IsRequestingGO.SetActive(currentSongRequest.CurrentUserRequested);
		AddToRequestGO.SetActive(!currentSongRequest.CurrentUserRequested);

		// Check if we need to do a fade in effect (was recently created)
		if (p_songRequest.CreatedNew)
		{
			// Clearing CreatedNew makes the fade play once, because a later Configurate for the
			// same request takes the else branch and sets alpha to 1.
			p_songRequest.CreatedNew = false;
			FadeIn();
		}
		else
		{
			gameObject.GetComponent<CanvasGroup>().alpha = 1f;
		}

		// Set the mask if this request is coming from a producer so we know it's being worked on.
		if (!string.IsNullOrEmpty(currentSongRequest.ProducerEmail))
		{
			// A request with a producer email shows the Thumbnail object even before its art has
			// loaded.
			NoThumbnail.SetActive(false);
			Thumbnail.gameObject.SetActive(true);
			// DateFullfilled left at DateTime.MinValue counts as unfulfilled. Because this runs
			// after the artist line is set, "In Progress" replaces the age or artist text.
			if (currentSongRequest.DateFullfilled == DateTime.MinValue)
			{
				EditingMask.SetActive(true);
				Artist.text = "In Progress";
			}
		}
	}

	//--------------------------------------------------------------------
	public override void OnClicked()
	{
		// The requested state is shown at once on click, before the base click handling runs.
		AudioManager.PlaySFX(Sounds.Like);
		IsRequestingGO.SetActive(true);
		AddToRequestGO.SetActive(false);

		base.OnClicked();
	}

	//--------------------------------------------------------------------
	public void FadeIn()
	{
		gameObject.GetComponent<Animation>().Play();
	}

	//--------------------------------------------------------------------
	public virtual void OnDisable()
	{
	}

	#endregion

	#region BACKEND CALL

	//--------------------------------------------------------------------
	private readonly string DaysAgoStringPost = " days ago";
	private readonly string WeeksAgoStringPost = " weeks ago";
	private readonly string MonthsAgoStringPost = " months ago";

	private readonly int DaysInOneWeek = 7;
	private readonly int DaysInTwoWeeks = 14;
	private readonly int DaysInOneMonth = 30;
	private readonly int DaysInTwoMonths = 60;

	//--------------------------------------------------------------------
	protected Texture2D texture;

	//--------------------------------------------------------------------
	private void LoadThumbnailIfStillNotLoaded()
	{
		// The title is captured now and checked in the callback to tell whether this object still
		// shows the same request.
		var titleWhenCallbackWasCalled = this.Title.text;

		ThumbnailCache.Load(currentSongRequest.AlbumArtUrl,
		(t) => { this.OnImageDownloadComplete(titleWhenCallbackWasCalled, t); });
	}

	//--------------------------------------------------------------------
	private void OnImageDownloadComplete(string titleWhenCallbackWasCalled, Texture2D newTexture)
	{
		// Unity's overloaded equality makes this true once the RawImage is destroyed, so a late
		// callback does nothing.
		if(this.Thumbnail == null)
		{
			return;
		}

		// Only update the thumbnail in the Image UI if it is not already changed.
		var currentTitle = this.Title.text;
		if(currentTitle != titleWhenCallbackWasCalled)
		{
			return;
		}

		// A null texture from the cache puts the placeholder back.
		this.texture = newTexture;
		if (texture != null)
		{
			Thumbnail.texture = texture;
			NoThumbnail.gameObject.SetActive(false);
			Thumbnail.gameObject.SetActive(true);
		}
		else
		{
			Thumbnail.texture = null;
			NoThumbnail.gameObject.SetActive(true);
			Thumbnail.gameObject.SetActive(false);
		}
	}
	#endregion
}
