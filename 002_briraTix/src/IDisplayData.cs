/// <summary>
/// Anything a display group can list; its type selects the prefab that shows it.
/// </summary>
public interface IDisplayData
{
    DisplayObjectType GetDisplayType();
}
