/*
 * Maps display data to pooled UI prefabs. GetPrefab asks the pool for its prefab and is used here
 * only to measure height and width, while BuildDisplayObject spawns an instance from the same
 * pool. Both switch on the DisplayObjectType, and song and header data also pick a variant by
 * their large, genre, axis and size settings. GenerateCreationDataForObject packs an item and its
 * parent group into a DisplayObjectData, and IsFilteredByLanguageOrSearch decides which items
 * DisplayGroup keeps when it filters.
 */
using System;
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using System.Linq;
using System.Text.RegularExpressions;

public static class DisplayObjectCreator
{
	public const float SearchGenreHeight = 95f;
	
	/// <summary>
	/// Used to size cells before they exist; the result is whatever the chosen prefab's GetHeight
	/// reports.
	/// </summary>
	public static float GetElementHeight(DisplayObjectType objectType, IDisplayData displayData)
	{
		// Measures the same variant that BuildDisplayObject would spawn for this data, because
		// both apply the same type and variant rules.
		return GetPrefab(objectType, displayData).GetHeight ();
	}

	/// <summary>
	/// Width follows the same prefab choice as height.
	/// </summary>
	public static float GetElementWidth(DisplayObjectType objectType, IDisplayData displayData)
	{
		return GetPrefab(objectType, displayData).GetWidth ();
	}

	public static DisplayObject GetPrefab(DisplayObjectType objectType, IDisplayData displayData)
	{
		// Each case must stay in step with the matching case in BuildDisplayObject, or measured
		// sizes will not match the spawned cells.
		switch(objectType)
		{
			case DisplayObjectType.USER_SONG:
				return PoolManager.instance.GetPrefab(PoolManager.PoolType.USER_SONG_DISPLAY).GetComponent<DisplayObject>();
			case DisplayObjectType.SONG_INFO:
				// Large songs have their own pool, so their height is measured on the large
				// prefab.
				bool isMala = ((SongInfo)displayData).ShouldDisplayLarge;
				return PoolManager.instance.GetPrefab((isMala) ? PoolManager.PoolType.SONG_INFO_DISPLAY_LARGE : PoolManager.PoolType.SONG_INFO_DISPLAY).GetComponent<DisplayObject>();
			case DisplayObjectType.SHOW_MORE_OR_LESS_BUTTON:
				return PoolManager.instance.GetPrefab(PoolManager.PoolType.SHOW_MORE_OR_LESS_BUTTON).GetComponent<DisplayObject>();
			case DisplayObjectType.SONG_REQUEST:
				return PoolManager.instance.GetPrefab(PoolManager.PoolType.SONG_REQUEST_DISPLAY).GetComponent<DisplayObject>();
			case DisplayObjectType.BUTTON:
				return PoolManager.instance.GetPrefab(PoolManager.PoolType.DISPLAY_OBJECT_BUTTON).GetComponent<DisplayObject>();
			case DisplayObjectType.GENRE:
				return PoolManager.instance.GetPrefab(PoolManager.PoolType.GENRE_DISPLAY_OBJECT_BUTTON).GetComponent<DisplayObject>();
			case DisplayObjectType.CLASS_INFO:
				return PoolManager.instance.GetPrefab(PoolManager.PoolType.CLASS_INFO_DISPLAY).GetComponent<DisplayObject>();
			case DisplayObjectType.CLASS_PRODUCER_INFO:
				return PoolManager.instance.GetPrefab(PoolManager.PoolType.CLASS_PRODUCER_INFO_DISPLAY).GetComponent<DisplayObject>();
			case DisplayObjectType.TOPIC_INFO:
				return PoolManager.instance.GetPrefab(PoolManager.PoolType.TOPIC_DISPLAY_BUTTON).GetComponent<DisplayObject>();
			case DisplayObjectType.HEADER:
				// A genre header takes precedence over the axis and size settings.
				if (((HeaderDisplayGroup)displayData).IsGenreGroup)
					return PoolManager.instance.GetPrefab(PoolManager.PoolType.GENRE_HORIZONTAL_HEADER_DISPLAY).GetComponent<DisplayObject>();
				
				HeaderDisplayGroup.AxisType axis = ((HeaderDisplayGroup)displayData).DisplayAxisType;
				HeaderDisplayGroup.SizeType size = ((HeaderDisplayGroup)displayData).DisplaySizeType;
				// Horizontal headers choose a prefab by size, while vertical headers have one
				// prefab whatever the size.
				if (axis == HeaderDisplayGroup.AxisType.HORIZONTAL)
				{
					if (size == HeaderDisplayGroup.SizeType.SMALL)
					{
						return PoolManager.instance.GetPrefab(PoolManager.PoolType.HORIZONTAL_HEADER_DISPLAY).GetComponent<DisplayObject>();
					}
					else
					{
						return PoolManager.instance.GetPrefab(PoolManager.PoolType.HORIZONTAL_HEADER_DISPLAY_LARGE).GetComponent<DisplayObject>();
					}
				}
				else
				{
					return PoolManager.instance.GetPrefab(PoolManager.PoolType.VERTICAL_HEADER_DISPLAY).GetComponent<DisplayObject>();
				}
			case DisplayObjectType.TEXT:
				return PoolManager.instance.GetPrefab(PoolManager.PoolType.DISPLAY_OBJECT_TEXT).GetComponent<DisplayObject>();
			// A custom display is a scene object carried as the data itself, so it is activated
			// and returned directly instead of coming from a pool.
			case DisplayObjectType.CUSTOM_OBJECT:
				((CustomDisplay)displayData).gameObject.SetActive(true);
				return (CustomDisplay)displayData;
			case DisplayObjectType.ALBUM_INFO:
				return PoolManager.instance.GetPrefab (PoolManager.PoolType.ALBUM_INFO_DISPLAY).GetComponent<DisplayObject> ();
			case DisplayObjectType.TRACK_DISPLAY:
				return PoolManager.instance.GetPrefab(PoolManager.PoolType.ALBUM_TRACK_DISPLAY).GetComponent<DisplayObject>();
			case DisplayObjectType.ALBUM_BUTTON:
				return PoolManager.instance.GetPrefab(PoolManager.PoolType.ALBUM_BUTTON_DISPLAY).GetComponent<DisplayObject>();
			case DisplayObjectType.ALBUM_HOME:
				return PoolManager.instance.GetPrefab(PoolManager.PoolType.ALBUM_HOME_DISPLAY).GetComponent<DisplayObject>();
			case DisplayObjectType.PRODUCER_INFO:
				return PoolManager.instance.GetPrefab(PoolManager.PoolType.PRODUCER_INFO).GetComponent<DisplayObject>();
			case DisplayObjectType.VIDEO_DISPLAY:
				return PoolManager.instance.GetPrefab(PoolManager.PoolType.VIDEO).GetComponent<DisplayObject>();
			case DisplayObjectType.CLASS_TITLE:
				return PoolManager.instance.GetPrefab(PoolManager.PoolType.CLASS_TITLE).GetComponent<DisplayObject>();
			default:
				// Unlisted types are logged together with the data's runtime type, and the method
				// returns null.
				Debug.LogError("Returned null for " + objectType + " | " + displayData.GetType());
				return null;
		}
	}

	public static DisplayObjectData GenerateCreationDataForObject(DisplayGroup parentGroup, IDisplayData displayData, object param = null, string[] languagesToDisplay = null, string searchTerm = "")
	{
		// Takes the type from the data's own GetDisplayType, so a DisplayGroup or
		// HeaderDisplayGroup item becomes HEADER.
		return GenerateCreationDataForObject(displayData.GetDisplayType(), parentGroup, displayData, param, languagesToDisplay, searchTerm);
	}

	/// <summary>
	/// This overload lets the caller set a DisplayType that differs from the data's own
	/// GetDisplayType.
	/// </summary>
	public static DisplayObjectData GenerateCreationDataForObject(DisplayObjectType objectType, DisplayGroup parentGroup, IDisplayData displayData, object param = null, string[] languagesToDisplay = null, string searchTerm = "")
	{
		// The result holds only the type, the item, the parent group and param.
		return new DisplayObjectData
		{
			DisplayType = objectType,
			ObjectData = displayData,
			ParentGroup = parentGroup,
			Param = param
		};

	}
	

	/// <summary>
	/// Builds the display object.
	/// </summary>
	/// <returns>The display object.</returns>
	/// <param name="objectType">Object type.</param>
	/// <param name="parentID">Parent ID.</param>
	/// <param name="displayData">Display data.</param>
	/// <param name="languagesToDisplay">Languages to display.</param>
	/// <param name="searchTerm">Search term.</param>
	public static DisplayObject BuildDisplayObject(DisplayObjectType objectType, string parentID, object displayData, string[] languagesToDisplay = null, string searchTerm = "")
	{
		// Stays null for any type without a case below, because the switch has no default.
		DisplayObject returningDisplayObject = null;
		
		switch(objectType)
		{
			case DisplayObjectType.USER_SONG:
				returningDisplayObject = PoolManager.instance.Spawn(PoolManager.PoolType.USER_SONG_DISPLAY).GetComponent<DisplayObject>();
				break;
			case DisplayObjectType.SONG_INFO:
				// Songs marked ShouldDisplayLarge get the XL prefab, as in GetPrefab.
				returningDisplayObject = PoolManager.instance.Spawn(((SongInfo)displayData).ShouldDisplayLarge ? PoolManager.PoolType.SONG_INFO_DISPLAY_LARGE : PoolManager.PoolType.SONG_INFO_DISPLAY).GetComponent<DisplayObject>();
				break;
			case DisplayObjectType.VIDEO_DISPLAY:
				returningDisplayObject = PoolManager.instance.Spawn(PoolManager.PoolType.VIDEO).GetComponent<DisplayObject>();
				break;
			case DisplayObjectType.SHOW_MORE_OR_LESS_BUTTON:
				returningDisplayObject = PoolManager.instance.Spawn(PoolManager.PoolType.SHOW_MORE_OR_LESS_BUTTON).GetComponent<DisplayObject>();
				break;
			case DisplayObjectType.SONG_REQUEST:
				returningDisplayObject = PoolManager.instance.Spawn(PoolManager.PoolType.SONG_REQUEST_DISPLAY).GetComponent<DisplayObject>();
				break;
			case DisplayObjectType.BUTTON:
				returningDisplayObject = PoolManager.instance.Spawn(PoolManager.PoolType.DISPLAY_OBJECT_BUTTON).GetComponent<DisplayObject>();
				break;
			case DisplayObjectType.GENRE:
				returningDisplayObject = PoolManager.instance.Spawn(PoolManager.PoolType.GENRE_DISPLAY_OBJECT_BUTTON).GetComponent<DisplayObject>();
				break;
			case DisplayObjectType.CLASS_INFO:
				returningDisplayObject = PoolManager.instance.Spawn(PoolManager.PoolType.CLASS_INFO_DISPLAY).GetComponent<DisplayObject>();
				break;
			case DisplayObjectType.CLASS_PRODUCER_INFO:
				returningDisplayObject = PoolManager.instance.Spawn(PoolManager.PoolType.CLASS_PRODUCER_INFO_DISPLAY).GetComponent<DisplayObject>();
				break;
			case DisplayObjectType.PRODUCER_INFO:
				returningDisplayObject = PoolManager.instance.Spawn(PoolManager.PoolType.PRODUCER_INFO).GetComponent<DisplayObject>();
				break;
			case DisplayObjectType.TOPIC_INFO:
				returningDisplayObject = PoolManager.instance.Spawn(PoolManager.PoolType.TOPIC_DISPLAY_BUTTON).GetComponent<DisplayObject>();
				break;
			case DisplayObjectType.HEADER:
				// The cast requires HEADER data to be a HeaderDisplayGroup.
				HeaderDisplayGroup group = (HeaderDisplayGroup) displayData;
				if (group.IsGenreGroup)
				{
					returningDisplayObject = PoolManager.instance.Spawn(PoolManager.PoolType.GENRE_HORIZONTAL_HEADER_DISPLAY).GetComponent<DisplayObject>();
					break;
				}
				HeaderDisplayGroup.AxisType axis = group.DisplayAxisType;
				
				// As in GetPrefab, only horizontal headers have a large variant.
				if (axis == HeaderDisplayGroup.AxisType.HORIZONTAL)
				{
					// SMALL picks the normal horizontal header, and any other size picks the large
					// one.
					returningDisplayObject = PoolManager.instance.Spawn(group.DisplaySizeType == HeaderDisplayGroup.SizeType.SMALL ? PoolManager.PoolType.HORIZONTAL_HEADER_DISPLAY : PoolManager.PoolType.HORIZONTAL_HEADER_DISPLAY_LARGE).GetComponent<DisplayObject>();
				}
				else
				{
					returningDisplayObject = PoolManager.instance.Spawn(PoolManager.PoolType.VERTICAL_HEADER_DISPLAY).GetComponent<DisplayObject>();
				}
				break;
			case DisplayObjectType.TEXT:
				returningDisplayObject = PoolManager.instance.Spawn(PoolManager.PoolType.DISPLAY_OBJECT_TEXT).GetComponent<DisplayObject>();
				break;
			// The custom display is reused in place rather than spawned, so building it always
			// returns that same object.
			case DisplayObjectType.CUSTOM_OBJECT:
				((CustomDisplay)displayData).gameObject.SetActive(true);
				returningDisplayObject = (CustomDisplay)displayData;
				break;
			case DisplayObjectType.ALBUM_INFO:
				returningDisplayObject = PoolManager.instance.Spawn (PoolManager.PoolType.ALBUM_INFO_DISPLAY).GetComponent<DisplayObject> ();
				break;
			case DisplayObjectType.TRACK_DISPLAY:
				returningDisplayObject = PoolManager.instance.Spawn(PoolManager.PoolType.ALBUM_TRACK_DISPLAY).GetComponent<DisplayObject>();
				break;
			case DisplayObjectType.ALBUM_BUTTON:
				returningDisplayObject = PoolManager.instance.Spawn(PoolManager.PoolType.ALBUM_BUTTON_DISPLAY).GetComponent<DisplayObject>();
				break;
			case DisplayObjectType.ALBUM_HOME:
				returningDisplayObject = PoolManager.instance.Spawn(PoolManager.PoolType.ALBUM_HOME_DISPLAY).GetComponent<DisplayObject>();
				break;
			case DisplayObjectType.CLASS_TITLE:
				returningDisplayObject = PoolManager.instance.Spawn(PoolManager.PoolType.CLASS_TITLE).GetComponent<DisplayObject>();
				break;
		}


		return returningDisplayObject;
	}

	/// <summary>
	/// Returns true when the item should be hidden. A song is hidden if its language is not
	/// enabled, or if there is a search term that neither the artist (the music director when the
	/// artist is empty) nor the song name contains. Albums are checked by language only, and every
	/// other type is never hidden.
	/// </summary>
	public static bool IsFilteredByLanguageOrSearch(DisplayGroup parentGroup, IDisplayData displayData, string[] languagesToDisplay = null, string searchTerm = "")
	{
		// The type comes from the data's own GetDisplayType.
		var displayType = displayData.GetDisplayType();
		if (displayType == DisplayObjectType.SONG_INFO || displayType == DisplayObjectType.USER_SONG)
		{
			// A USER_SONG is tested through the SongInfo it wraps.
			var songInfo = ((displayType == DisplayObjectType.SONG_INFO ? displayData : ((UserSong)displayData).SongInfo) as SongInfo);
			if (!IsSongLanguageEnabled(songInfo.UserSongLanguage, languagesToDisplay)) return true;
			
			if (!string.IsNullOrEmpty(searchTerm))
			{
				// Normalises the term, so "  Hello   World " becomes "hello world": lower-cased,
				// trimmed and with runs of spaces collapsed to one.
				searchTerm = searchTerm.ToLower().Trim();
				searchTerm = Regex.Replace(searchTerm, " {2,}", " ");
				var response = (string.IsNullOrEmpty(songInfo.Artist) ? songInfo.MusicDirector : songInfo.Artist);
				// Matching is a substring test on the lower-cased field, so it ignores case.
				if (!string.IsNullOrEmpty(response) && response.ToLower().Contains(searchTerm))
				{
					return false;
				}

				// The song name is the second field that can match.
				if (!string.IsNullOrEmpty(songInfo.SongName) && (songInfo.SongName.ToLower().Contains(searchTerm)))
				{
					return false;
				}
				// A search term that matches nothing hides the song; with an empty term, only the
				// language check applies.
				return true;
			}
		}
		else if (displayType == DisplayObjectType.ALBUM_BUTTON
			|| displayType == DisplayObjectType.ALBUM_INFO
			|| displayType == DisplayObjectType.ALBUM_HOME)
		{
			// Album languages are lower-cased before the comparison, while song languages are
			// compared as stored, so an enabled entry must be lower case to match an album.
			if(!IsSongLanguageEnabled (((AlbumInfo)displayData).Language?.ToLower(), languagesToDisplay)) return true;
		}
		return false;
	}

	private static bool IsSongLanguageEnabled(string songLanguage, string[] languagesToDisplay)
	{
		// "All", or no list at all (the filter's default), enables every language.
		if(languagesToDisplay == null || languagesToDisplay.Contains("All")) return true;
		// This is LINQ Contains on the array, an exact case-sensitive string match; a null song
		// language matches only a null entry.
		return languagesToDisplay.Contains(songLanguage);
	}

}
