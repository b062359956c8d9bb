/*
 * Shows one label and value pair, title-casing the label with fixed US English rules and appending
 * a colon.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
    public class AditionalDataDisplay : MonoBehaviour
    {
        [SerializeField] Text label;
        [SerializeField] Text value;


        public void Setup(string label, string value)
        {
            // The culture is fixed so the casing does not change with the device's locale, e.g.
            // "tempo score" becomes "Tempo Score: ".
            TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;
            this.label.text = textInfo.ToTitleCase(label) + ": ";
            this.value.text = value;
        }
    }
}
