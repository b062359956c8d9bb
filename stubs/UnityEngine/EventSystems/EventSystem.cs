// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, the EventSystem that keeps the selected object,
// the event data and the handler interfaces. Pointer events come from the host's console (PlayerConsole).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
        }

        public virtual bool IsActive()
        {
            return this.isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Nothing clears current when this system is disabled or destroyed, unlike Unity, which
        /// then falls back to another enabled event system.
        /// </summary>
        protected override void OnEnable()
        {
            current = this;
        }

        /// <summary>
        /// An input field losing the selection stops being edited, as on its deselect event.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            GameObject previous = this.currentSelectedGameObject;
            this.currentSelectedGameObject = selected;
            // Only an InputField reacts here, while Unity also sends deselect and select events to
            // the handlers on both objects.
            if (previous != null && previous != selected)
            {
                previous.GetComponent<UI.InputField>()?.DeactivateInputField();
            }
        }
    }

    public abstract class AbstractEventData
    {
        public bool used { get; private set; }

        public void Use()
        {
            this.used = true;
        }
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }

        public int clickCount { get; set; }

        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IInitializePotentialDragHandler : IEventSystemHandler
    {
        void OnInitializePotentialDrag(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
