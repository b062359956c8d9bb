/// <summary>
/// Where a display group is shown: in the fixed area above the list, in the scrolling list, or in
/// the fixed area below it.
/// </summary>
public enum DisplayRegionType
{
    HEADER,
    BODY,
    BOTTOM
}
