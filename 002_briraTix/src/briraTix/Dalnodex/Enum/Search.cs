/*
 * Groups two enums: the kinds of search the code tells apart, and the sub-categories of a world
 * search; the outer class is only a container for them.
 */
namespace briraTix.Dalnodex.Enum
{
    public class Search
    {
        public Search()
        {
        }

        /// <summary>
        /// Members take implicit values from 0 in declaration order, so Local is 0 and
        /// LibraryAlbums is 28; inserting or reordering a member renumbers every member after it.
        /// </summary>
        public enum SearchTypes
        {
            Local,
            Albums,
            World,
            Favorites,
            Library,
            RecentlyAdded,
            Popular,
            CombinedLibrary,
            Jingles,
            BGM,
            BeginnerSongs,
            WorldSearchRequests,
            StoredSongs,
            UsersRequests,
            TrendingRequests,
            UserFastTrackedRequests,
            AllRequests,
            AllTags,
            AllPopular,
            AllRecentlyAdded,
            RecentlyPlayedHistory,
            RequestAllFullfilledSongs,
            Classes,
            Lesson,
            Genres,
            GenresSongs,
            GenresTopSongs,
            LocalLessons,
            LibraryAlbums
        }

        /// <summary>
        /// Serves as the key of OnSendDisplayResults.DictListsSearchedSongs, so world-search songs
        /// are grouped per category.
        /// </summary>
        public enum WorldSearchSubCategories
        {
            SongName,
            MovieNames,
            MusicDirectors,
            Artist
        }
    }
}
