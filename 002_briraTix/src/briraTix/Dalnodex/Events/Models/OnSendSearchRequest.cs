/*
 * Holds only the search string, which AnalyticsController compares with
 * OnSendDisplayResults.SearchString.
 */
namespace briraTix.Dalnodex.Events.Models {
    public class OnSendSearchRequest {
        public string SearchValue { get; set;}        
    }
}
