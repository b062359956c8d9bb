/*
 * Holds the layout numbers for library entries: the starting X and Y and the spacing between
 * entries. They are mutable static fields.
 */
namespace briraTix.Dalnodex.Consts {
    public static class LibraryEntriesConstants
    {
        public static float StartingPositionY = 50f;
        public static float StartinPositionX = 0;
        public static float HorizontalSpaceBetweenEntries = 45f;
    }
}
