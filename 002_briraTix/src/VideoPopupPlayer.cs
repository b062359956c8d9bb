/*
 * Shows the video panel in landscape and plays a URL through the shared VideoPlayer. When playback
 * closes or fails, it returns to portrait and closes the panel.
 */
using Component_VideoPlayer;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using UnityEngine;

public class VideoPopupPlayer : BasePanel
{
    public static void ShowVideo(string url, VideoType videoType)
    {
        // If no panel is registered for PanelType.Video, nothing is shown or played.
        VideoPopupPlayer _instance = GuiManager.Instance.GetPanel<VideoPopupPlayer>(PanelType.Video);
        if (_instance != null)
        {
            GuiManager.Instance.ActivatePanel(true, PanelType.Video);
            _instance.PlayVideo(url, videoType);
        }
    }

    private void PlayVideo(string url, VideoType videoType)
    {
        ScreenHelper.ForceLandscape();
        // Removing before adding keeps exactly one subscription per handler, even when PlayVideo
        // runs again before the previous video has ended.
        global::Component_VideoPlayer.VideoPlayer.Instance.OnClosed -= HadleCloseVideo;
        global::Component_VideoPlayer.VideoPlayer.Instance.OnClosed += HadleCloseVideo;
        global::Component_VideoPlayer.VideoPlayer.Instance.OnSevereError -= HandleSevereError;
        global::Component_VideoPlayer.VideoPlayer.Instance.OnSevereError += HandleSevereError;
        global::Component_VideoPlayer.VideoPlayer.Instance.PlayVideo(url, videoType);
    }

    private void HadleCloseVideo()
    {
        // Each handler removes only its own subscription; the other one stays until the next
        // PlayVideo replaces it.
        global::Component_VideoPlayer.VideoPlayer.Instance.OnClosed -= HadleCloseVideo;
        ScreenHelper.ForcePortrait();
        Close();
    }

    private void HandleSevereError()
    {
        global::Component_VideoPlayer.VideoPlayer.Instance.OnSevereError -= HandleSevereError;
        ScreenHelper.ForcePortrait();
        Debug.Log("SEVERE ERROR Playing VIDEO PLAYER");
        Close();
    }
}
