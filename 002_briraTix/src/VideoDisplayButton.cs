/*
 * Shows one video entry. Initialize reads the VideoData, fills the title and description, uses the
 * URL as the cell identifier and shows the link icon for YouTube videos. A click opens the video
 * in the popup player, and GetVideoType maps the data's type string for both the icon and the
 * player.
 */
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class VideoDisplayButton : DisplayObject {

    #region INSPECTOR 

    [SerializeField]
    private CanvasGroup mainCanvasGroup;
    
    [SerializeField]
    private Text tittle;

    [SerializeField]
    private Text description;

    [SerializeField]
    private GameObject urlIcon;
    
    #endregion

    #region PRIVATE 

    private VideoData videoData;

    #endregion

    #region METHODS

    protected override void Initialize()
    {
        base.Initialize();
        videoData = Data.ObjectData as VideoData;
        videoData = (VideoData)Data.ObjectData;
        tittle.text = videoData.tittle;
        
        description.text = videoData.description;
        cellIdentifier = videoData.url;

        this.mainCanvasGroup.gameObject.SetActive(true);
        
        Debug.Log(" video title " + tittle.text + " type " + GetVideoType());

        if (GetVideoType() == Component_VideoPlayer.VideoType.YOUTUBE)
        {
            urlIcon.SetActive(true);
        }
        else
        {
            urlIcon.SetActive(false);
        }
    }
    public override void Recycle()
    {
        base.Recycle();
        PoolManager.instance.Recycle(PoolManager.PoolType.VIDEO, gameObject);
    }
    
    public override void OnClicked()
    {
        // Without a connection, the click does nothing.
        if(GuiManager.Instance.IsInternetUp) { 
            VideoPopupPlayer.ShowVideo(((VideoData)Data.ObjectData).url, GetVideoType());
        }
    }

    public override void ClearData() {
        base.ClearData();
    }

    private Component_VideoPlayer.VideoType GetVideoType() {
        // Only the exact strings "youtube" and "server" are matched. Any other value, including a
        // differently cased one or null, is treated as YOUTUBE.
        switch (((VideoData)Data.ObjectData).videoType)
        {
            case "youtube":
                return Component_VideoPlayer.VideoType.YOUTUBE;
            case "server":
                return Component_VideoPlayer.VideoType.SERVER;
            default:
                return Component_VideoPlayer.VideoType.YOUTUBE;
        }
    }
    public void URLClicked() {
        Debug.Log("Button Clicked "+videoData.url);
        // Opens the stored URL with the platform's URL handler rather than the popup player.
        Application.OpenURL(videoData.url);
    }
    #endregion
}
