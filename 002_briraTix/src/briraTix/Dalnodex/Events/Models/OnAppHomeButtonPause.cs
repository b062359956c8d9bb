/*
 * Payload type holding a single public Status flag, false unless set.
 */
using UnityEngine;

namespace briraTix.Dalnodex.Events.Models
{
    public class OnAppHomeButtonPause
    {
        public bool Status;
    }
}
