/*
 * Shows the CurrentBundleVersion.version string in a UI text on Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionText : MonoBehaviour
{
    [SerializeField] private Text versionText;

    private void Start()
    {
        versionText.text = CurrentBundleVersion.version;
    }
}
