/*
 * While enabled, one coroutine shows sprites[i] and texts[i] together, advances i every 1/fps
 * seconds and wraps back to 0 after the last sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace briraTix.Dalnodex.Ui
{
	/// <summary>
	/// Cycles the sprites of an image component at a certain fps.
	/// </summary>
	public class WaitingAnimator : MonoBehaviour {

		#pragma warning disable 0649
			
		[SerializeField] private int fps;
		[SerializeField] private Image image;
		[SerializeField] private Text label;
		[SerializeField] private Sprite[] sprites;
		[SerializeField] private string[] texts;

		#pragma warning restore 0649

		private void OnEnable() {
			// OnEnable can run many times, so any running loop is stopped before a new one starts.
			StopAllCoroutines();
			StartCoroutine(Animation());
		}
		
		
		private IEnumerator Animation() {
			// An fps of 10 gives a 0.1 second delay. The count comes from sprites, so texts needs
			// at least as many entries as sprites.
			float delay = 1f / fps;
			int index = 0;
			int count = this.sprites.Length;

			while (true) {

				this.image.sprite = sprites[index];
				this.label.text = this.texts[index];
				index = (index + 1) % count;
				yield return new WaitForSeconds(delay);
			}
		}
	}
}
