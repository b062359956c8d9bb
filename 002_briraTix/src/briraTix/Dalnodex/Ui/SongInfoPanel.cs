/*
 * Declares a panel type that adds nothing to BasePanel.
 */
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
    public class SongInfoPanel : BasePanel
    {
    }
}
