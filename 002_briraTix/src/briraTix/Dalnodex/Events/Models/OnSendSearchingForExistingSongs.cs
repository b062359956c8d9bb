/*
 * Holds a single public SearchValue string, null until the sender sets it.
 */
namespace briraTix.Dalnodex.Events.Models {
    public class OnSendSearchingForExistingSongs {
        public string SearchValue;
    }
}
