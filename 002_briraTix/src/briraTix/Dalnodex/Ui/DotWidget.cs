/*
 * Colors the image at the given index with the on color and every other image with the off color,
 * clamping the index to the first or last image.
 */
using briraTix.Dalnodex.Models.Dummie;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui {
	public class DotWidget : MonoBehaviour {
		[SerializeField] private UnityEngine.Color onColor;
		[SerializeField] private UnityEngine.Color offColor;
		[SerializeField] private Image[] images;
		
		public void Set(int index) {
			if (index < 0) {
				index = 0;
			}

			if (index > images.Length - 1) {
				index = images.Length - 1;
			}

			for (int i = 0; i < images.Length; i++) {
				images[i].color = (i == index) ? onColor : offColor;
			}
		}
	}
}
