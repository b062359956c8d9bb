/*
 * Landscape main menu layout that tunes the inherited body scroller and shows or hides six side
 * shadow objects (left and right for header, body and footer) together.
 */
using briraTix.Dalnodex.Utilities;
using UnityEngine;

namespace briraTix.Dalnodex.Ui {
    public class MainMenuLandscapeLayout : MainMenuLayoutBase {
        private const float scrollerSensitivityOnMac = 7;
        private const float scrollerElasticityOnMac = .4f;
        private const float scrollerSensitivityOnWindows = 45;
        private const float scrollerElasticityOnWindows = .2f;

        [SerializeField]
        private GameObject headerLeftShadow;

        [SerializeField]
        private GameObject headerRightShadow;

        [SerializeField]
        private GameObject bodyLeftShadow;

        [SerializeField]
        private GameObject bodyRightShadow;

        [SerializeField]
        private GameObject footerLeftShadow;

        [SerializeField]
        private GameObject footerRightShadow;

        [SerializeField]
        public RectTransform overlayArea;

        /// <summary>
        /// Start applies the Windows sensitivity and elasticity, overwriting whatever values the
        /// scroller had in the inspector.
        /// </summary>
        private void Start() {
            bodyScroller.scrollSensitivity = scrollerSensitivityOnWindows;
            bodyScroller.elasticity = scrollerElasticityOnWindows;
        }

        /// <summary>
        /// Hides exactly the same six objects that ShowBars activates, so the two methods undo each
        /// other.
        /// </summary>
        public void HideBars() {
            headerLeftShadow.SetActive(false);
            headerRightShadow.SetActive(false);

            bodyLeftShadow.SetActive(false);
            bodyRightShadow.SetActive(false);

            footerLeftShadow.SetActive(false);
            footerRightShadow.SetActive(false);
        }

        public void ShowBars() {
            headerLeftShadow.SetActive(true);
            headerRightShadow.SetActive(true);

            bodyLeftShadow.SetActive(true);
            bodyRightShadow.SetActive(true);

            footerLeftShadow.SetActive(true);
            footerRightShadow.SetActive(true);
        }

        /// <summary>
        /// Single toggle for callers holding a bool; true shows all six shadows, false hides them.
        /// </summary>
        public void SetBarsActive(bool active) {
            if (active) {
                ShowBars();
            }
            else {
                HideBars();
            }
        }
    }
}
