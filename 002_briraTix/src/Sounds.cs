/// <summary>
/// Sound effects and music the AudioManager plays; each value is bound to a clip in its entries.
/// </summary>
public enum Sounds
{
    WindowOpen,
    WindowClose,
    Error,
    TurnOn,
    Favorite,
    Unfavorite,
    Favorite_active,
    Favorite_inactive,
    Jingle,
    ResultsReady,
    Like,
    GenericTap
}
