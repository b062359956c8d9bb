namespace briraTix.Dalnodex.Models
{
    /// <summary>
    /// Which search produced a matching-requests result: songs that already exist, or similar requests.
    /// </summary>
    public enum MatchingRequestsSearchType
    {
        EXISTING,
        SIMILAR
    }
}
