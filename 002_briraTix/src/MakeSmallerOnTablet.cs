/*
 * Dividing the reference resolution by 0.85 draws the UI at 0.85 scale; repeated calls compound.
 */
using UnityEngine;
using UnityEngine.UI;
public class MakeSmallerOnTablet : MonoBehaviour
{

    [SerializeField] private CanvasScaler canvasScaler = null;
    public void Execute()
    {
        canvasScaler.referenceResolution /= 0.85f;

    }
}
