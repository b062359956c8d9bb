/*
 * Moves a ScrollRect's horizontal normalized position to a target, either at once or through a
 * coroutine that eases from the current position over transitionTime along an animation curve.
 * ScrollToView stops any running coroutine on this component first, so two easings never drive the
 * position at the same time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
    public class HorizontalViewScroll : MonoBehaviour
    {
        [SerializeField]
        private float transitionTime = .25f;

        [SerializeField]
        private AnimationCurve curve;

        [SerializeField]
        private ScrollRect scrollRect;

        public void ScrollToView(MainPanel.MainPanelState whichState, bool instantly = false)
        {
            instantly = true;
            float whereToMove = 0f;

            StopAllCoroutines();
            if (!instantly)
            {
                StartCoroutine(ScrollToPosition(whereToMove, transitionTime));
            }
            else
            {
                scrollRect.horizontalNormalizedPosition = whereToMove;
            }
        }

        /// <summary>
        /// Each frame sets the position to LerpUnclamped(start, end, curve(timer / duration)).
        /// Because the lerp is unclamped, curve values above 1 overshoot the target. For example,
        /// with duration .25 and timer .1 the curve is read at .4. The final assignment snaps to
        /// end, since the last fraction used is below 1. A zero duration skips the loop and sets
        /// end directly.
        /// </summary>
        private IEnumerator ScrollToPosition(float end, float duration)
        {
            float timer = 0;
            float start = scrollRect.horizontalNormalizedPosition;

            while (timer < duration)
            {
                float shaped = timer / duration;
                scrollRect.horizontalNormalizedPosition = Mathf.LerpUnclamped(start, end, curve.Evaluate(shaped));
                timer += Time.deltaTime;
                yield return null;
            }

            scrollRect.horizontalNormalizedPosition = end;
        }
    }
}
