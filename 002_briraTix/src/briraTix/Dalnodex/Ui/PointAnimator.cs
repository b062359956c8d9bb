/*
 * Counts a text label from one integer to another inside a coroutine, and picks a duration that
 * grows with the size of the change; for example, 0 to 250 differs by 250 and gets 2 seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui {
	public static class PointAnimator {
		public static IEnumerator Animate(Text label, int start, int end, float duration, float preDelay = 0) {
			if (preDelay > 0) {
				yield return new WaitForSeconds(preDelay);
			}

			float timer = 0;

			while (timer < duration) {
				float t = timer / duration;
				int num = (int) Mathf.Lerp(start, end, t);
				label.text = num.ToString();
				timer += Time.deltaTime;
				yield return null;
			}
			// Set after the loop so the label always finishes on end.
			label.text = end.ToString();
		}

		public static float GetBestDuration(int start, int end) {
			int delta = Mathf.Abs(start - end);

			if (delta < 20) {
				return 1.25f;
			}

			if (delta < 110) {
				return 1.5f;
			}

			if (delta < 510) {
				return 2f;
			}

			if (delta < 1010) {
				return 3f;
			}
			return 4f;
		}
	}
}
