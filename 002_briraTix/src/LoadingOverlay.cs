/*
 * Singleton overlay whose Show records the caller's id, turns the loading animation on and sets
 * its label; Hide turns it off only for a matching request.
 */
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class LoadingOverlay : MonoBehaviourSingleton<LoadingOverlay>
{
    [SerializeField] private GameObject loadingAnimationGameObject = null;
    [SerializeField] private Text loadingText = null;

    private string currentId;

    public void Show(string p_id, string p_animationName)
    {
        currentId = p_id;
        loadingAnimationGameObject.SetActive(true);

        loadingText.text = p_animationName;
    }

    public void Hide(string p_id, string p_animationName)
    {
        // A null or empty id skips the id check, but the label must still equal the shown text.
        if(p_id == currentId || string.IsNullOrEmpty(p_id))
        {
            if(p_animationName == loadingText.text)
            {
                loadingAnimationGameObject.SetActive(false);
            }
        }
    }
}
