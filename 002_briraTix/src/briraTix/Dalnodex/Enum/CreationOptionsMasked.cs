/*
 * Defines a bit-flag enum whose members are distinct powers of two, so options combine with
 * bitwise OR, e.g. UserSongShouldntShowPurchasedOrFavorite | LessonSong gives 1 | 8 = 9.
 */
using System;

namespace briraTix.Dalnodex.Enum
{
    public class CreationOptionsMasked
    {
        [Flags]
        public enum CreationOptionsMaskedEnum
        {
            None = 0,
            UserSongShouldntShowPurchasedOrFavorite = 1,
            UseFullAlbumURI = 2,
            SongRequestDisplayAgeDays = 4,
            LessonSong = 8,
            SongOffline = 16
        }
    }
}
