// Stand-in for Unity's UI layout (UnityEngine.UI LayoutElement, the layout groups, ILayoutController and
// LayoutRebuilder): the components keep their settings and do no layout math; a rebuild runs the
// ILayoutController components under the rebuilt RectTransform, as Unity's rebuild does.
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutController
    {
        void SetLayoutHorizontal();

        void SetLayoutVertical();
    }

    public interface ILayoutSelfController : ILayoutController
    {
    }

    public class LayoutElement : UIBehaviour
    {
        [field: SerializeField]
        public float minHeight { get; set; } = -1f;

        [field: SerializeField]
        public float preferredWidth { get; set; } = -1f;

        [field: SerializeField]
        public float preferredHeight { get; set; } = -1f;

        [field: SerializeField]
        public float flexibleWidth { get; set; } = -1f;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [field: SerializeField]
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [field: SerializeField]
        public bool childForceExpandWidth { get; set; } = true;

        [field: SerializeField]
        public bool childForceExpandHeight { get; set; } = true;

        [field: SerializeField]
        public bool childControlWidth { get; set; } = true;

        [field: SerializeField]
        public bool childControlHeight { get; set; } = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            foreach (ILayoutController controller in layoutRoot.GetComponentsInChildren<ILayoutController>().Where(c => ((Behaviour)c).enabled))
            {
                controller.SetLayoutHorizontal();
                controller.SetLayoutVertical();
            }
        }

        /// <summary>
        /// Unity rebuilds a marked layout before the next frame is drawn; with nothing drawn it is rebuilt at once.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect != null && rect.gameObject.activeInHierarchy)
            {
                ForceRebuildLayoutImmediate(rect);
            }
        }
    }
}
