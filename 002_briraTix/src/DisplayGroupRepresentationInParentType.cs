/// <summary>
/// How a group appears in its parent's list: not at all, as a header followed by (or holding) its
/// items, or as one object that opens the group.
/// </summary>
public enum DisplayGroupRepresentationInParentType
{
    HIDDEN,
    HEADER,
    BUTTON
}
