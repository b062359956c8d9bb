// Stand-in for Unity's UI graphics (UnityEngine.UI Graphic, Text, Image, RawImage, CanvasScaler) and the
// UIModule's Canvas, CanvasGroup, RectTransformUtility and DrivenRectTransformTracker: they hold state and
// render nothing. Values set on a prefab are serialized, so Instantiate copies them.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [field: SerializeField]
        public virtual Color color { get; set; } = Color.white;

        /// <summary>
        /// Unity redraws a dirty graphic before the next frame is rendered; nothing is drawn here.
        /// </summary>
        public virtual void SetAllDirty()
        {
        }
    }

    public class Text : Graphic
    {
        [SerializeField]
        private string m_Text = string.Empty;

        /// <summary>
        /// Null is kept as empty text, as in Unity.
        /// </summary>
        public virtual string text
        {
            get { return this.m_Text; }
            set { this.m_Text = value ?? string.Empty; }
        }
    }

    public class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public Sprite sprite { get; set; }

        [field: SerializeField]
        public Type type { get; set; }

        [field: SerializeField]
        public float fillAmount { get; set; } = 1f;
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class CanvasScaler : UIBehaviour
    {
        [field: SerializeField]
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);

        [field: SerializeField]
        public float matchWidthOrHeight { get; set; }
    }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [field: SerializeField]
        public float scaleFactor { get; set; } = 1f;

        /// <summary>
        /// Runs the layout controllers of every live canvas, as Unity does before it draws.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
            foreach (Canvas canvas in FindObjectsOfType<Canvas>())
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)canvas.transform);
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [field: SerializeField]
        public float alpha { get; set; } = 1f;

        [field: SerializeField]
        public bool interactable { get; set; } = true;

        [field: SerializeField]
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Camera : Behaviour
    {
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// With no camera (an overlay canvas) a world point is already in screen space.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return new Vector2(worldPoint.x, worldPoint.y);
        }
    }

    [System.Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        SizeDeltaX = 1 << 12
    }

    /// <summary>
    /// Keeps which RectTransforms a layout component drives (Unity locks them in the Inspector).
    /// </summary>
    public struct DrivenRectTransformTracker
    {
        private List<RectTransform> driven;

        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
            (this.driven = this.driven ?? new List<RectTransform>()).Add(rectTransform);
        }

        public void Clear()
        {
            this.driven?.Clear();
        }
    }
}
