using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
    /// <summary>
    /// A main-menu layout: the scrolling body the display panels fill, the fixed areas above and
    /// below it, and the bottom bar with one button per tab and its badges.
    /// </summary>
    public abstract class MainMenuLayoutBase : MonoBehaviour
    {
        public EnhancedScroller body;

        [SerializeField]
        protected ScrollRect bodyScroller;

        public Transform displayObjectParentHeader;

        public Transform displayObjectParentBottom;

        public CustomDisplay noConnection;

        /// <summary>
        /// Both indexed by MainPanel.MainPanelState, HomePage to Lessons: the idle and the
        /// highlighted look of each tab's button.
        /// </summary>
        public GameObject[] bottomBarButtons;

        public GameObject[] bottomBarActivated;

        public LayoutElement bottomBarLayoutElement;

        public GameObject bottomLessonsPanel;

        public GameObject requestNoficationWarning;

        public GameObject lessonNoficationWarning;

        public bool IsNavigationMenuVisible()
        {
            return bottomBarLayoutElement.gameObject.activeInHierarchy;
        }
    }
}
