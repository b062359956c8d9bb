/*
 * Picks the main menu layout and adjusts the elements whose placement depends on it. ChooseLayout
 * activates the landscape layout and hides the portrait one. Initialize then runs either the
 * landscape setup (header reparenting tied to the menu's header-changed event, loading icon shift,
 * canvas reference resolutions, profile background) or the portrait setup. CurrentLayout runs
 * Initialize lazily on first read, so callers may read it before any explicit Initialize call.
 */
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui {
    public class LayoutChooser : MonoBehaviour {
        [SerializeField]
        private MainMenuLandscapeLayout landscapeLayout;
        [SerializeField]
        private MainMenuPortraitLayout portraitLayout;

        [SerializeField]
        private Vector2 landscapeReferenceResolutionMixedCanvas = new Vector2(1700f, 1700f);
        [SerializeField]
        private Vector2 landscapeReferenceResolutionHorizontalCanvas = new Vector2(1600f, 1600f);

        [Header("Elements dependent on Layout Mode")]
        [SerializeField]
        private MenuPanel menuPanel;
        [SerializeField]
        private CanvasScaler horizontalCanvas;
        [SerializeField]
        private CanvasScaler mixedCanvasPopups;
        [SerializeField]
        private RectTransform loadingAnimation;
        [SerializeField]
        private Image profileButtonsBackground;
        [SerializeField]
        private RectTransform titleHeader;
        [SerializeField]
        private RectTransform titleHeaderLandscapeContainer;
        [SerializeField]
        private RectTransform titleHeaderPortraitContainer;

        /// <summary>
        /// Guards Initialize so the event subscription and the cumulative loading icon shift happen
        /// only once.
        /// </summary>
        private bool isInitialized = false;
        public MainMenuLayoutBase CurrentLayout {
            get {
                if (!isInitialized) {
                    Initialize();
                }

                return currentLayout;
            }
        }
        private MainMenuLayoutBase currentLayout;

        private void ChooseLayout() {
            currentLayout = landscapeLayout;

            portraitLayout.gameObject.SetActive(false);
            landscapeLayout.gameObject.SetActive(true);
        }

        public void Initialize() {
            if (!isInitialized) {
                ChooseLayout();

                // Checked after ChooseLayout, since the test reads currentLayout, which is null
                // until then.
                if (IsLandscapeLayout()) {
                    menuPanel.onHeaderChanged += AdjustHeaderPosition;
                    ChangeTitleHeaderParent(titleHeaderLandscapeContainer);
                    // Shifts the loading icon's left offset by the bottom bar's world x; e.g. a
                    // bar at x 120 adds 120 to offsetMin.x.
                    DisplaceLoadingIcon(landscapeLayout.bottomBarLayoutElement.GetComponent<RectTransform>().position.x);
                    mixedCanvasPopups.referenceResolution = landscapeReferenceResolutionMixedCanvas;
                    horizontalCanvas.referenceResolution = landscapeReferenceResolutionHorizontalCanvas;
                    profileButtonsBackground.enabled = true;
                }
                else {
                    ChangeTitleHeaderParent(titleHeaderPortraitContainer);
                    profileButtonsBackground.enabled = false;
                }
            }

            isInitialized = true;
        }
        /// <summary>
        /// Handler for menuPanel.onHeaderChanged: the header sits in the landscape container while
        /// the navigation menu is visible, otherwise in the portrait container.
        /// </summary>
        private void AdjustHeaderPosition() {
            if (IsNavigationMenuVisible()) {
                ChangeTitleHeaderParent(titleHeaderLandscapeContainer);
            }
            else {
                ChangeTitleHeaderParent(titleHeaderPortraitContainer);
            }
        }


        public bool IsLandscapeLayout() {
            return currentLayout is MainMenuLandscapeLayout;
        }
        public bool IsPortraitLayout() {
            return currentLayout is MainMenuPortraitLayout;
        }

        /// <summary>
        /// With positionStays false the header keeps its local position, rotation and scale, so it
        /// lands at the same relative spot in the new container.
        /// </summary>
        private void ChangeTitleHeaderParent(Transform p_parent, bool positionStays = false) {
            titleHeader.SetParent(p_parent, positionStays);
        }
        /// <summary>
        /// Adds to the current offset instead of setting it, so each call stacks on the previous
        /// one.
        /// </summary>
        private void DisplaceLoadingIcon(float p_displace) {
            loadingAnimation.offsetMin += new Vector2(p_displace, 0);
        }

        private bool IsNavigationMenuVisible() {
            return currentLayout.IsNavigationMenuVisible();
        }
    }
}
