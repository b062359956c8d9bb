/*
 * Holds the data behind one list section of the display: its parent group IDs, ordering,
 * visibility and filter settings, and the items it shows. Callers set it up through an Initialize
 * overload, fill ListOfDisplayDatas with SetDataOfObjectsInList or AddNewObjectsDataInList, and
 * read it back through the language and search filter in DisplayObjectCreator. The Handle methods
 * patch items already in the list when a song is completed, favourited or purchased.
 * HeaderDisplayGroup adds axis, size and genre settings, and DisplayObjectCreator uses these to
 * choose a header prefab.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using briraTix.Dalnodex.Models;
using UnityEngine;

public enum DisplayGroupInternetMode
{
	ONLINE = 0,
	OFFLINE = 1
}

public enum DownloadState
{
	NOT_DOWNLOADING = 0,
	DOWNLOADING = 1,
	DOWNLOADED = 2,
}

[Serializable]
public class DisplayGroup : IDisplayData
{
	public string ID;
	public string HeaderTittle = "";
	public bool IsDisplaying = false;
	
	public List<string> ParentIDs;
	
	/// <summary>
	/// Items are matched with List.Contains and IndexOf, so duplicate checks and the Handle lookups
	/// depend on the items' own equality.
	/// </summary>
	public List<IDisplayData> ListOfDisplayDatas = new List<IDisplayData>();
	
	//Downloading
	public Action<Action<bool>> OnDownloadData;
	/// <summary>
	/// Initialize sets this to true only for ONLINE groups.
	/// </summary>
	public bool Enabled = true;
	public bool IsSeeAllButtonVisible = true;

	public Action OnEnterGroup;

	public Action OnLeaveGroup;

	public bool DoesntReloadGroup;

	public DisplayGroupRepresentationInParentType ObjectRepresentationType;

	//Sort
	public int MyOrderInDisplay;
	
	//Filter
	public string[] LanguagesToDisplay = new string[]{"All"};
	public DisplayRegionType ParentRegion = DisplayRegionType.BODY;

	//Visibility
	public int StartNumberOfObjectsToShow;
	public bool ShowAllObjects;

	public bool SkipToParentGroup;

	public bool IsLoopList = false;

	public bool HasDinamycSizedElements = false;

	//Options
	public briraTix.Dalnodex.Enum.CreationOptionsMasked.CreationOptionsMaskedEnum MaskOptions;

	public CustomDisplay DisplayCustomObject;
	
	public DownloadState DownloadState;

	public DisplayGroupInternetMode DisplayGroupInternetMode;

	public string TextDisplayedWhenEmpty;

	public bool IsLoaded;

	public bool IsAlbumGroup;
	/// <summary>
	/// Initializes the display.
	/// </summary>
	/// <param name="parentList">Parent group Id where this display will be showed.</param>
	/// <param name="listName">List name Id.</param>
	/// <param name="orderInDisplay">Order in display.</param>
	/// <param name="downloadAction">Download action delegate.</param>
	/// <param name="numberOfItemsToShow">Number of items to show.</param>
	/// <param name="objectRepresentationType">Object representation type.</param>
	/// <param name="displayRegionType">Display region type.</param>
	public void Initialize(string parentList, string listName, int orderInDisplay = 0, Action<Action<bool>> downloadAction = null, int numberOfItemsToShow =0, DisplayGroupRepresentationInParentType objectRepresentationType = DisplayGroupRepresentationInParentType.HIDDEN, DisplayRegionType displayRegionType = DisplayRegionType.BODY, DisplayGroupInternetMode internetMode = DisplayGroupInternetMode.ONLINE, string textDisplayedWhenEmpty = null)
	{
		// Delegates to the list overload with the single parent wrapped in a new list.
		Initialize(new List<string>() { parentList }, listName, orderInDisplay, downloadAction, numberOfItemsToShow, objectRepresentationType, displayRegionType, internetMode, textDisplayedWhenEmpty);
	}

	/// <summary>
	/// Initializes the display.
	/// </summary>
	/// <param name="parentList">Parent group Ids where this display will be showed.</param>
	/// <param name="listName">List name Id.</param>
	/// <param name="orderInDisplay">Order in display.</param>
	/// <param name="downloadAction">Download action delegate.</param>
	/// <param name="numberOfItemsToShow">Number of items to show.</param>
	/// <param name="objectRepresentationType">Object representation type.</param>
	/// <param name="displayRegionType">Display region type.</param>
	public void Initialize(List<string> parentList, string listName, int orderInDisplay = 0, Action<Action<bool>> downloadAction = null, int numberOfItemsToShow = 0, DisplayGroupRepresentationInParentType objectRepresentationType = DisplayGroupRepresentationInParentType.HIDDEN, DisplayRegionType displayRegionType = DisplayRegionType.BODY, DisplayGroupInternetMode internetMode = DisplayGroupInternetMode.ONLINE, string textDisplayedWhenEmpty = null)
	{
		// The caller's list is kept rather than copied, so later changes to that list also change
		// this group's parents.
		ParentIDs = parentList;

		ID = listName;
		// The header title starts out as the ID and can be overwritten later.
		HeaderTittle = ID;
		ObjectRepresentationType = objectRepresentationType;
		MyOrderInDisplay = orderInDisplay;
		StartNumberOfObjectsToShow = numberOfItemsToShow;
		OnDownloadData = downloadAction;
		ParentRegion = displayRegionType;
		TextDisplayedWhenEmpty = textDisplayedWhenEmpty;
		this.DisplayGroupInternetMode = internetMode;
		// An OFFLINE group starts out disabled.
		this.Enabled = internetMode == DisplayGroupInternetMode.ONLINE;
	}

	public void SetDataOfObjectsInList(List<IDisplayData> listOfObjectsToAdd)
	{
		// Replaces the list with a fresh one that holds the given items in order, so later changes
		// to the argument list do not reach this group.
		ListOfDisplayDatas = new List<IDisplayData>();
		foreach(IDisplayData display in listOfObjectsToAdd){
			ListOfDisplayDatas.Add(display);
		}
	}
	
	public void AddNewObjectsDataInList(List<IDisplayData> listOfObjectsToAdd, bool avoidDuplicates = true)
	{
		foreach(IDisplayData display in listOfObjectsToAdd){
			// With avoidDuplicates, items already present are skipped, including repeats within
			// the same batch, because each newly added item is checked against as well. Without
			// it, every item is appended.
			if(ListOfDisplayDatas.Contains(display) && avoidDuplicates)
				continue;
			ListOfDisplayDatas.Add(display);
		}
	}

	public List<IDisplayData> GetFilteredListOfDatasByLanguageAndSearchTerm (string seachTerm = "")
	{
		return ListOfDisplayDatas.Where(display => !DisplayObjectCreator.IsFilteredByLanguageOrSearch(this,display, LanguagesToDisplay, seachTerm) ).ToList();
	}

	public void HandleCompletedSong (UserSong song)
	{
		// There is nothing to mark in an empty or missing list.
		if (ListOfDisplayDatas == null || ListOfDisplayDatas.Count == 0) {
			return;
		}

		int index = ListOfDisplayDatas.IndexOf (song);

		if (index >= 0) {
			// Marks the instance stored in the list, which IndexOf found by equality, rather than
			// the argument.
			UserSong element = ListOfDisplayDatas [index] as UserSong;

			if (element != null) {
				element.isCompleted = true;
			}
		}
	}

	public void HandleNewFavoriteChange (UserSong newFavoriteSong, bool forceAddToList = false)
	{
		// With forceAddToList, an empty list receives the song, and the lookup below then finds
		// it; otherwise the call ends here.
		if (ListOfDisplayDatas == null || ListOfDisplayDatas.Count == 0) {
			if (forceAddToList) {
				AddNewObjectsDataInList (new List<IDisplayData>() { newFavoriteSong });
			} else {
				return;
			}
		}

		int index = ListOfDisplayDatas.IndexOf (newFavoriteSong);

		if (index >= 0) {
			UserSong element = ListOfDisplayDatas [index] as UserSong;

			// The song name must also match before the favourite flag is copied onto the stored
			// item.
			if (element != null && element.SongInfo.SongName == newFavoriteSong.SongInfo.SongName) {
				element.FavoriteFlag = newFavoriteSong.FavoriteFlag;
			}
		} else if (forceAddToList) {
			AddNewObjectsDataInList (new List<IDisplayData>() { newFavoriteSong });
		}
	}

	public void HandleNewPurchaseChange (UserSong newPurchasedSong, bool forceAddToList = false)
	{
		// Follows the same flow as HandleNewFavoriteChange, but copies the transaction date
		// instead of the favourite flag.
		if (ListOfDisplayDatas == null || ListOfDisplayDatas.Count == 0) {
			if (forceAddToList) {
				AddNewObjectsDataInList (new List<IDisplayData>() { newPurchasedSong });
			} else {
				return;
			}
		}

		int index = ListOfDisplayDatas.IndexOf (newPurchasedSong);

		if (index >= 0) {
			UserSong element = ListOfDisplayDatas [index] as UserSong;

			if (element != null && element.SongInfo.SongName == newPurchasedSong.SongInfo.SongName) {
				element.TransactionDate = newPurchasedSong.TransactionDate;
			}
		} else if (forceAddToList) {
			AddNewObjectsDataInList (new List<IDisplayData>() { newPurchasedSong });
		}
	}

	public DisplayObjectType GetDisplayType()
	{
		// Every DisplayGroup reports HEADER, which sends it down the header branch in
		// DisplayObjectCreator.
		return DisplayObjectType.HEADER;
	}
}
/// <summary>
/// Header variant whose genre flag, axis and size decide which header prefab DisplayObjectCreator
/// uses.
/// </summary>
[SerializeField]
public class HeaderDisplayGroup : DisplayGroup, IDisplayData
{
	public enum AxisType
	{
		HORIZONTAL = 0,
		VERTICAL = 1
	}

	public enum SizeType
	{
		SMALL = 0,
		LARGE = 1
	}

	[SerializeField]
	public EnhancedUI.SmallList<DisplayObjectData> ListOfObjectDatasInDisplayHeader = new EnhancedUI.SmallList<DisplayObjectData>();

	public bool IsGenreGroup;
	
	public string ButtonText = "";				
	
	public HeaderDisplayGroup.AxisType DisplayAxisType;
	public HeaderDisplayGroup.SizeType DisplaySizeType;
	
	public float CurrentScrollPosition; 
	
	/// <summary>
	/// Unlike the base Initialize, this always sets HEADER representation and leaves ParentRegion,
	/// internet mode, Enabled and the empty-list text at their current values.
	/// </summary>
	public void Initialize(string parentList, string listName, int orderInDisplay = 0, HeaderDisplayGroup.AxisType axisType = HeaderDisplayGroup.AxisType.VERTICAL, HeaderDisplayGroup.SizeType sizeType = HeaderDisplayGroup.SizeType.SMALL, Action<Action<bool>> downloadAction = null,  int numberOfItemsToShow = 0, bool isGenreGroup = false, string buttonText = "See More Songs")
	{
		ParentIDs = new List<string>() {parentList};

		ID = listName;
		HeaderTittle = ID;
		ObjectRepresentationType = DisplayGroupRepresentationInParentType.HEADER;		
		MyOrderInDisplay = orderInDisplay;
		StartNumberOfObjectsToShow = numberOfItemsToShow;
		DisplayAxisType = axisType;
		OnDownloadData = downloadAction;
		IsGenreGroup = isGenreGroup;
		ButtonText = buttonText;
		
		DisplaySizeType = sizeType;
 	}

	/// <summary>
	/// Hides the base method and returns the same HEADER result. Because the class lists
	/// IDisplayData again, calls made through the interface also reach this version.
	/// </summary>
	public new DisplayObjectType GetDisplayType()
	{
		return DisplayObjectType.HEADER;
	}
}
