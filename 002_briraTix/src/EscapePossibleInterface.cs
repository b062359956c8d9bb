/// <summary>
/// A component that handles the back key; GuiManager calls Escape on the last active one.
/// </summary>
public interface EscapePossibleInterface
{
    void Escape();
}
