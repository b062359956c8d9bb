/*
 * Holds the data for one album and decides, through GetDisplayType, which display object type it
 * is shown as. Clone copies every field into a new AlbumInfo.
 */
using System;

namespace briraTix.Dalnodex.Models
{
    public class AlbumInfo : IDisplayData, ICloneable
    {
        /// <summary>
        /// Selects how an album is drawn. GetDisplayType maps BUTTON to ALBUM_BUTTON, COVER to
        /// ALBUM_HOME and INFO to ALBUM_INFO.
        /// </summary>
        public enum AlbumDisplayType
        {
            BUTTON = 0,
            COVER = 1,
            INFO = 2,
        }

        public int Id;
        public string Artist;
        public string AlbumName;
        public string AlbumYear;
        public string DateCreated;
        public string AlbumCoverURL;
        public string AlbumGenre;
        public float AlbumPrice;
        public string Language;
        public string[] SearchTags;
        public string CountryOfOrigin;
        public bool OriginalCopyright;
        public AlbumDisplayType DisplayType;

        public DisplayObjectType GetDisplayType()
        {
            switch (DisplayType)
            {
                case AlbumDisplayType.BUTTON:
                    
                    return DisplayObjectType.ALBUM_BUTTON;
                case AlbumDisplayType.COVER:
                    return DisplayObjectType.ALBUM_HOME;
                case AlbumDisplayType.INFO:
                    return DisplayObjectType.ALBUM_INFO;
            }
            // Reached only when DisplayType holds a value outside the three named members, such as
            // an integer 5 cast to the enum. Such an album gets the same type as COVER.
            return DisplayObjectType.ALBUM_HOME;
        }

        public object Clone() {
            // The clone and the source point to the same SearchTags array, so changing an element
            // through one album also changes it for the other. Strings are immutable, so sharing
            // them has no such effect.
            var album = new AlbumInfo {
                Id = this.Id,
                Artist = this.Artist,
                AlbumName = this.AlbumName,
                AlbumYear = this.AlbumYear,
                DateCreated = this.DateCreated,
                AlbumCoverURL = this.AlbumCoverURL,
                AlbumGenre = this.AlbumGenre,
                AlbumPrice = this.AlbumPrice,
                Language = this.Language,
                SearchTags = this.SearchTags,
                CountryOfOrigin = this.CountryOfOrigin,
                OriginalCopyright = this.OriginalCopyright,
                DisplayType = this.DisplayType
            };
            return album;
        }
    }
}
