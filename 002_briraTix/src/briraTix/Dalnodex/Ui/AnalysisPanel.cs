/*
 * Shows a popup that analyses how a song was performed. Show fetches the panel from GuiManager and
 * fills it with the message, one row for each additional data entry and one chart entry for each
 * bar. It stores the callback and then activates the panel. Closing through ClosePerformance or
 * Escape starts the close animation and passes the save choice to the callback. OnAnimationClosed
 * later destroys the spawned rows and deactivates the panel. isHiding links these steps: it blocks
 * a second close and stops OnAnimationOpened from re-enabling layout sizing during a close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Utilities;

namespace briraTix.Dalnodex.Ui
{
    public class AnalysisPanel : BasePanel, EscapePossibleInterface
    {
        /// <summary>
        /// These lists track the spawned rows so ClearData can destroy them. They are emptied only
        /// there, so filling twice without a completed close appends to the existing rows.
        /// </summary>
        private readonly List<AditionalDataDisplay> aditionalDataEntries = new List<AditionalDataDisplay>();
        private readonly List<BarPerformanceDisplay> barPerformancesEntries = new List<BarPerformanceDisplay>();

        [SerializeField] Text messageText;
        [SerializeField] RectTransform popUp;
        [SerializeField] RectTransform informationArea;
        [SerializeField] RectTransform additionalDataParent;
        [SerializeField] RectTransform chartParent;
        [SerializeField] GameObject additionalDataPrefab;
        [SerializeField] GameObject chartEntryPrefab;
        [SerializeField] VerticalLayoutGroup popupLayoutGroup;

        /// <summary>
        /// Set by ClosePopup and reset by OnAnimationClosed, so it is true only while the close
        /// animation runs.
        /// </summary>
        private bool isHiding;
        private SongPerformanceData performanceData;
        private System.Action<bool> confirmCallback;

        /// <summary>
        /// If GuiManager returns no panel, nothing is filled, nothing is activated, and the
        /// callback is never called.
        /// </summary>
        public static void Show(SongPerformanceData performanceData, System.Action<bool> confirmCallback)
        {
            AnalysisPanel analysisPanel = MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<AnalysisPanel>(PanelType.SongAnalysis);
            if (analysisPanel != null)
            {
                analysisPanel.SetPerformanceData(performanceData);
                analysisPanel.confirmCallback = confirmCallback;
                MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(true, PanelType.SongAnalysis);
            }
        }

        /// <summary>
        /// performanceData and its additionalData and barsData are dereferenced without checks, so
        /// none of them may be null.
        /// </summary>
        public void SetPerformanceData(SongPerformanceData performanceData){
            this.performanceData = performanceData;
            this.messageText.text = performanceData.message;

            FillAdditionalData(performanceData.additionalData);
            FillPerformanceChart(performanceData.barsData);

            // The first pass lets the layout group control and expand child sizes so they get
            // computed. The second pass turns that control off, so the children keep those sizes
            // without the group driving them.
            EnablePopUpLayout(true);
            LayoutRebuilder.ForceRebuildLayoutImmediate(informationArea);
            LayoutRebuilder.ForceRebuildLayoutImmediate(this.popUp);
            Canvas.ForceUpdateCanvases();
            EnablePopUpLayout(false);
            LayoutRebuilder.ForceRebuildLayoutImmediate(informationArea);
            LayoutRebuilder.ForceRebuildLayoutImmediate(this.popUp);
            Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// All four flags always move together, switching the group between fully driving its
        /// children's sizes and leaving them untouched.
        /// </summary>
        private void EnablePopUpLayout(bool enable)
        {
            this.popupLayoutGroup.childForceExpandWidth = enable;
            this.popupLayoutGroup.childForceExpandHeight = enable;
            this.popupLayoutGroup.childControlWidth = enable;
            this.popupLayoutGroup.childControlHeight = enable;

            LayoutRebuilder.ForceRebuildLayoutImmediate(popUp);
        }

        private void FillAdditionalData(Dictionary<string, string> additionalData)
        {
            // An empty dictionary hides the whole additional data area instead of leaving an empty
            // block.
            this.additionalDataParent.gameObject.SetActive(additionalData.Count > 0);
            foreach(KeyValuePair<string,string> additionalPair in additionalData)
            {
                AditionalDataDisplay addData = Instantiate(additionalDataPrefab,this.additionalDataParent).GetComponent<AditionalDataDisplay>();
                addData.Setup(additionalPair.Key, additionalPair.Value);
                aditionalDataEntries.Add(addData);
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(additionalDataParent);
        }

        private void FillPerformanceChart(BarPerformance[] bars)
        {
            for(int i = 0; i < bars.Length; i++)
            {
                BarPerformanceDisplay barPerform = Instantiate(chartEntryPrefab,this.chartParent).GetComponent<BarPerformanceDisplay>();
                // Moving each entry last keeps on-screen order equal to bar order, so bar 0 is
                // first and is labelled 1.
                barPerform.transform.SetAsLastSibling();
                barPerform.Setup(i, bars[i]);
                barPerformancesEntries.Add(barPerform);
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(chartParent);
        }

        /// <summary>
        /// The callback runs at once, before the close animation ends and before the rows are
        /// destroyed.
        /// </summary>
        public void ClosePerformance(bool saveRecording)
        {
            ClosePopup();
            this.confirmCallback?.Invoke(saveRecording);
        }

        /// <summary>
        /// Escaping counts as declining to save the recording.
        /// </summary>
        public void Escape()
        {
            ClosePerformance(false);
        }

        public override void Open()
        {
            base.Open();
            AudioManager.PlaySFX(Sounds.WindowOpen);
            GetComponent<Animator>().Play("Open");
        }

        private void ClearData()
        {
            for(int i = 0; i < aditionalDataEntries.Count; i++)
            {
                Destroy(this.aditionalDataEntries[i].gameObject);
            }
            aditionalDataEntries.Clear();
            for(int i = 0; i < barPerformancesEntries.Count; i++)
            {
                Destroy(this.barPerformancesEntries[i].gameObject);
            }
            barPerformancesEntries.Clear();
        }

        #region AnimationControl
        private void ClosePopup()
        {
            // Repeat calls during a close are ignored, so the sound and cross-fade start only
            // once.
            if(!this.isHiding)
            {
                // Setting isHiding here, before the animation, stops a late OnAnimationOpened from
                // turning sizing back on.
                EnablePopUpLayout(false);
                this.isHiding = true;
                AudioManager.PlaySFX(Sounds.WindowClose);
                // Cross-fades into the "Close" state over 0.1 seconds instead of cutting to it.
                GetComponent<Animator>().CrossFade("Close", 0.1f);
            }
        }

        public void OnAnimationOpened()
        {
            // Layout sizing is restored only when no close is under way.
            if(!isHiding)
            {
                EnablePopUpLayout(true);
            }
        }

        public void OnAnimationClosed()
        {
            
            // This acts only after ClosePopup. Resetting the flag last lets the next close go
            // through.
            if(this.isHiding)
            {
                ClearData();
                MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(false, PanelType.SongAnalysis);
                this.isHiding = false;
            }
        }
        #endregion
    }
}
