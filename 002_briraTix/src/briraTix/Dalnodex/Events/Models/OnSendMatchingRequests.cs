/*
 * Holds a search value and a list size limit that defaults to 30 entries.
 */
namespace briraTix.Dalnodex.Events.Models {
    public class OnSendMatchingRequests {
        public string SearchValue { get; set;}
        public int MaxNumberOfList = 30;
    }
}
