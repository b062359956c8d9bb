/*
 * Shows legal text split into paragraphs, one pooled text object per paragraph under a scroll
 * area. Setup stores the panel in a static instance, which the static LegalText setter uses to
 * fill the chunks and hide the waiting animation, so Setup must run before text is assigned. Open
 * shows the waiting animation while no text has arrived yet, and a connection drop followed by
 * reconnection sends the user back.
 */
using UnityEngine;
using briraTix.Dalnodex.Consts;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Utilities;
using briraTix.Dalnodex.Events;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui {
    public class LegalPanel : BasePanel, EscapePossibleInterface, InternetConnectionPanelInterface {
        private static LegalPanel instance;

        /// <summary>
        /// Static, so once text has arrived, later Open calls skip the waiting animation.
        /// </summary>
        private static bool updatedText = false;
        private static string legalText = string.Empty;

        private bool droppedConnection = false;

        [SerializeField]
        private GameObject LegalTextPrefab = null;

        [SerializeField]
        private Transform InfoScrollTransform = null;

        [SerializeField]
        private GameObject WaitingAnimGO = null;

        private static string[] legalTextChunks;
        public static string LegalText {
            set {
                legalText = value;
                // Splits on blank lines (CRLF CRLF) and drops empty pieces; text that uses only LF
                // line endings yields a single chunk.
                legalTextChunks = legalText.Split(new string[] { "\r\n\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                instance.FillChunks();
                updatedText = true;

                instance.WaitingAnimGO.SetActive(false);
            }
        }

        private static readonly string LegalHeader = "Legal";

        public override void Setup() {
            base.Setup();

            instance = this;
        }

        public override void Open() {
            droppedConnection = false;
            base.Open();

            MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<MenuPanel>(PanelType.MenuPanel).AdjustHeading(LegalHeader);

            if (!updatedText) {
                instance.WaitingAnimGO.SetActive(true);
            }
        }

        private void FillChunks() {
            // Grows the pool until there is a child per chunk; children are never destroyed, only
            // deactivated below.
            if (InfoScrollTransform.childCount < legalTextChunks.Length) {
                while (InfoScrollTransform.childCount < legalTextChunks.Length) {
                    GameObject newGO = Object.Instantiate(LegalTextPrefab);
                    newGO.transform.SetParent(InfoScrollTransform);

                    newGO.transform.localScale = Vector3.one;
                }
            }

            int childCount = InfoScrollTransform.childCount;
            Transform child;
            for (int i = 0; i < childCount; ++i) {
                child = InfoScrollTransform.GetChild(i);

                // E.g. 3 chunks and 5 children: children 0 to 2 show text, 3 and 4 are hidden.
                if (i < legalTextChunks.Length) {
                    child.gameObject.SetActive(true);
                    // Two leading line breaks precede each chunk's text.
                    child.GetComponent<Text>().text = "\n\n" + legalTextChunks[i];
                }
                else {
                    child.gameObject.SetActive(false);
                }
            }
        }

        public void BackButtonPressed() {
            MonoBehaviourSingleton<GuiManager>.Instance.OnBackButton();
        }

        public void Escape() {
            Debug.Log("LEGAL PANEL: Escape Button");
            BackButtonPressed();
        }

        /// <summary>
        /// Only a return after a drop seen since the last Open closes the panel; droppedConnection
        /// is reset on each Open.
        /// </summary>
        public void InternetConnectionStatusChanged(bool p_isInternetUp) {
            if (p_isInternetUp) {
                if (droppedConnection) {
                    BackButtonPressed();
                }
            }
            else {
                droppedConnection = true;
            }
        }
    }

}
