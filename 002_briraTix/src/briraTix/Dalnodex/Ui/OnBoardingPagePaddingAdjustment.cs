/*
 * Aligns three horizontal message rows every frame. Each row gets a left padding equal to how much
 * narrower its left spacer is than the widest spacer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui {
	public class OnBoardingPagePaddingAdjustment : MonoBehaviour {
		[SerializeField] private HorizontalLayoutGroup message1Layout = null;

		[SerializeField] private HorizontalLayoutGroup message2Layout = null;

		[SerializeField] private HorizontalLayoutGroup message3Layout = null;

		[SerializeField] private RectTransform message1LeftSpace = null;
		[SerializeField] private RectTransform message2LeftSpace = null;
		[SerializeField] private RectTransform message3LeftSpace = null;

		private void Update() {
			float leftSpace1 = message1LeftSpace.rect.width;
			float leftSpace2 = message2LeftSpace.rect.width;
			float leftSpace3 = message3LeftSpace.rect.width;

			float maxSpace = Mathf.Max(leftSpace1, leftSpace2, leftSpace3);

			// Example: spacer widths 10, 30 and 20 give maxSpace 30 and paddings 20, 0 and 10. The
			// int cast truncates any fractions.
			message1Layout.padding = new RectOffset((int) (maxSpace - leftSpace1), 0, 0, 0);
			message2Layout.padding = new RectOffset((int) (maxSpace - leftSpace2), 0, 0, 0);
			message3Layout.padding = new RectOffset((int) (maxSpace - leftSpace3), 0, 0, 0);
		}

		/// <summary>
		/// Waits two seconds of scaled time, then invokes the callback.
		/// </summary>
		protected IEnumerator SmallDelay(System.Action callback) {
			yield return new WaitForSeconds(2f);
			callback();
		}
	}
}
