/*
 * Payload type holding one public Status flag, false by default.
 */
namespace briraTix.Dalnodex.Events.Models
{
    public class OnRefreshDisplay
    {
        public bool Status;
    }
}
