/*
 * Draws one chart entry: a 1-based bar number, with tempo and pitch images tinted from the bar's
 * HTML colour strings.
 */
using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Ui
{
    public class BarPerformanceDisplay : MonoBehaviour
    {
        [SerializeField] Text barNumber;
        [SerializeField] Image tempo;
        [SerializeField] Image pitch;

        public void Setup(int index, BarPerformance barPerformance)
        {
            // The index is zero-based, so the first bar, index 0, is shown as "1".
            this.barNumber.text = (index + 1).ToString();

            Color tempoColor = Color.grey;
            Color pitchColor = Color.grey;

            // The strings follow HTML colour syntax such as "#RRGGBB" or a colour name.
            ColorUtility.TryParseHtmlString(barPerformance.tempoColor,out tempoColor);
            ColorUtility.TryParseHtmlString(barPerformance.pitchColor,out pitchColor);

            this.tempo.color = tempoColor;
            this.pitch.color = pitchColor;
        }
    }
}
