/*
 * Plays the OpenButton animation once when the element scrolls into view. Awake caches the screen
 * height, and each Update checks the element's screen y. ResetAnimation hides the button and text
 * and lets the animation play again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
	public class RequestSongButton : MonoBehaviour
	{
		[SerializeField] private Animation AnimationComp;

		[SerializeField] private RectTransform rectTransform;

		[SerializeField] private GameObject ButtonGO;

		[SerializeField] private GameObject TextGO;

		private bool OpenAnimPlayed;

		private float screenHeight;

		public void ResetAnimation()
		{
			ButtonGO.SetActive(false);
			TextGO.SetActive(false);
			OpenAnimPlayed = false;
		}

		private void Awake()
		{
			screenHeight = Screen.height;
		}

		private void Update()
		{
			if (!OpenAnimPlayed && IsThisElementVisible())
			{
				OpenAnimPlayed = true;
				AnimationComp.Play("OpenButton");
			}
		}

		private bool IsThisElementVisible()
		{
			float position = RectTransformUtility.WorldToScreenPoint(null, rectTransform.position).y;

			// A screen y from 110 up to 80 above the cached height counts as visible. With a
			// height of 1920, for example, y from 110 to 2000 counts.
			return position >= 110 && position <= (screenHeight + 80);
		}
	}
}
