/*
 * Makes a horizontal ScrollRect page by page: drag events pick a target position, and Update eases
 * toward it with SmoothDamp whenever no drag is under way. Pages sit evenly across the 0 to 1
 * range. A fast, long swipe moves one page from the target, any other drag snaps to the nearest
 * page, and a click moves forward one page.
 */
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Ui;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PagedScrollRect : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IInitializePotentialDragHandler, IPointerClickHandler

{
    [SerializeField] private OnboardingPage onboarding;
    /// <summary>
    /// Must be at least 2, because with 1 MoveToPage computes 0/0 and the target becomes NaN.
    /// </summary>
    [SerializeField] private int pageCount = 0;
    [SerializeField] private float smoothTime = 0.15f;

    public int CurrentIndex
    {
        get { return CalculateIndex(scrollRect.horizontalNormalizedPosition); }
    }

    public int TargetIndex
    {
        get { return CalculateIndex(target); }
    }
    private ScrollRect scrollRect;
    private float target;

    private bool isDragging = false;
    private Vector2 dragStartPosition;
    private float dragStartTime;

    private float currentVelocity = 0f;

    /// <summary>
    /// A swipe turns the page only if it lasts at most 0.5 s and covers at least 50 pixels
    /// horizontally.
    /// </summary>
    private static readonly float maxSwipeTime = 0.5f;
    private static readonly float minSwipeDist = 50.0f;

    [SerializeField] private GameObject[] globalPages = null;
    [SerializeField] private GameObject[] indiaPages = null;

    public void SetBasedOnRegion(string p_region)
    {
        for (int i = 0; i < indiaPages.Length; i++)
        {
            // "IN" shows only the India pages, and any other value, null included, shows only the
            // global pages.
            indiaPages[i].SetActive(p_region == "IN");
        }

        for (int i = 0; i < globalPages.Length; i++)
        {
            globalPages[i].SetActive(p_region != "IN");
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        this.isDragging = true;
        this.dragStartTime = Time.time;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        this.isDragging = false;
        bool swipedFastEnough = (Time.time - dragStartTime <= PagedScrollRect.maxSwipeTime);
        bool swipedFarEnough = (Mathf.Abs(eventData.position.x - dragStartPosition.x) >= PagedScrollRect.minSwipeDist);

        if (swipedFastEnough && swipedFarEnough)
        {
            // Swiping right goes back a page. The step counts from TargetIndex, so quick repeated
            // swipes add up before the easing finishes.
            if (eventData.position.x - dragStartPosition.x > 0f)
            MoveToPage(TargetIndex - 1);
        else
        MoveToPage(TargetIndex + 1);

        }
        else
        {
            MoveToPage(CurrentIndex);
        }
        
    }

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        // The start point is taken here, before the drag threshold is passed, so the swipe
        // distance includes that first movement.
        this.dragStartPosition = eventData.position;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The velocity check stops a click from moving forward again while the easing is still
        // running.
        if (!isDragging && !IsTransitioning())
        {
            MoveToPage(TargetIndex + 1);
        }
    }

    private void Awake()
    {
        this.scrollRect = GetComponent<ScrollRect>();
    }

    private int CalculateIndex(float value)
    {
        // With pageCount 4, a position of 0.4 gives 0.4 * 3 = 1.2, which rounds to page 1.
        return Mathf.RoundToInt(Mathf.Clamp(value, 0.0f, 1.0f) * (this.pageCount - 1));
    }

    private bool IsTransitioning()
    {
        return Mathf.Abs(currentVelocity) > 2f; // NOTE: horrible hack because I couldn't find a proper way to impossible to check if ongoing interpolation
    }

    private void MoveToPage(int index)
    {
        index = Mathf.Clamp(index, 0, pageCount - 1);
        // With 5 pages, index 2 gives 2 / 4 = 0.5.
        this.target = ((float)index) / ((float)this.pageCount - 1);
    }

    private void Update()
    {
        if (isDragging)
        {
            // The ScrollRect follows the finger during a drag, so easing resumes only after
            // OnEndDrag sets a target.
            return;
        }

        this.scrollRect.horizontalNormalizedPosition = Mathf.SmoothDamp(this.scrollRect.horizontalNormalizedPosition, this.target, ref currentVelocity, this.smoothTime);
    }
}
