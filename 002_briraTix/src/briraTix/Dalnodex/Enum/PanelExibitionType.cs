namespace briraTix.Dalnodex.Enum
{
    /// <summary>
    /// Whether a panel is shown alone or over the others, as GuiManager's exclusive and additive
    /// activations do.
    /// </summary>
    public enum PanelExibitionType
    {
        Exclusive,
        Additive
    }
}
