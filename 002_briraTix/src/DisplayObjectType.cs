/// <summary>
/// Kind of a displayed object; DisplayObjectCreator picks the pool prefab by it.
/// </summary>
public enum DisplayObjectType
{
    HEADER,
    USER_SONG,
    SONG_INFO,
    SHOW_MORE_OR_LESS_BUTTON,
    SONG_REQUEST,
    BUTTON,
    GENRE,
    CLASS_INFO,
    CLASS_PRODUCER_INFO,
    TOPIC_INFO,
    TEXT,
    CUSTOM_OBJECT,
    ALBUM_INFO,
    TRACK_DISPLAY,
    ALBUM_BUTTON,
    ALBUM_HOME,
    PRODUCER_INFO,
    VIDEO_DISPLAY,
    CLASS_TITLE
}
