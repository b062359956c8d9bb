/*
 * Cycles a UI Text through a base string followed by zero to three dots, advancing one frame every
 * `delay` seconds. Enabling the component starts an endless coroutine. Setting Text rebuilds the
 * four frames around the new string and shows the three-dot frame at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
    public class EllipsisAnimator : MonoBehaviour
    {
        [SerializeField]
        private float delay = 0.25f;

        [SerializeField]
        private Text label;

        private string[] values = new string[] { string.Empty, ".", "..", "..." };

        private int index = 0;

        public string Text
        {
            set
            {
                values = new string[] { value, value + ".", value + ".." , value + "..." };
                index = values.Length - 1;
                label.text = values[index];
            }
        }

        private IEnumerator Animation()
        {
            index = values.Length - 1;

            while (true)
            {
                label.text = values[index];

                // Wraps after the last frame. The coroutine starts at index 3, so the order is
                // "...", "", ".", "..", then "..." again.
                index = (index + 1) % values.Length;

                yield return new WaitForSeconds(delay);
            }
        }

        private void OnEnable()
        {
            StartCoroutine(Animation());
        }
    }
}
