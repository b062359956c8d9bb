/*
 * MonoBehaviour component with no fields or behaviour of its own.
 */
using UnityEngine;
using briraTix.Dalnodex.Utilities;

namespace briraTix.Dalnodex.Ui
{
    public class LanguageButtonControl : MonoBehaviour
    {
    }
}
