/*
 * Opens the app straight into playback. Start sets the static IsPlayback flag, loads the Dalnodex
 * scene additively and waits one frame for that load to finish. It then swaps the starting panel
 * for the Playback panel and loads debug song 0.
 */
using System.Collections;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Ui;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlaybackLoader : MonoBehaviour
{
    private static bool isPlayback;
    public static bool IsPlayback => isPlayback;

    private IEnumerator Start()
    {
        // Once set, the flag is never cleared in this class, so IsPlayback stays true for the rest
        // of the run.
        isPlayback = true;

        SceneManager.LoadScene("Dalnodex", LoadSceneMode.Additive);

        // A scene loaded with LoadScene only finishes on the next frame, so GuiManager cannot be
        // found before this yield.
        yield return null;

        var guiManager = FindObjectOfType<GuiManager>();

        guiManager.ActivatePanel(false, guiManager.StartingPanel);
        guiManager.ActivatePanel(true, PanelType.Playback);

        FindObjectOfType<PlaybackPanel>().LoadDebugSong(0);
    }

}
