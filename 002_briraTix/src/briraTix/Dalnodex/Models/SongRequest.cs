/*
 * A song request: identifiers, credits, request count, whether the current user asked for it, and
 * the request and fulfilment dates. It is shown as a SONG_REQUEST item.
 */
using System;

namespace briraTix.Dalnodex.Models
{
    public class SongRequest : IDisplayData
    {
        public string SongRequestID { get; set; }

        public string ServerGUID { get; set; }

        public DateTime DateFullfilled { get; set; }

        public string SongName { get; set; }

        public string MusicDirector { get; set; }

        public string Album { get; set; }

        public string MovieName { get; set; }

        public string SongArtist { get; set; }

        public string Lyricist { get; set; }

        public string AlbumArtUrl { get; set; }

        public int RequestCount { get; set; }

        public bool CurrentUserRequested { get; set; }

        public bool CreatedNew;

        public DateTime DateRequested { get; set; }

        public bool IsFastTrack {
            get;
            set;
        }

        public string ProducerEmail {
            get;
            set;
        }

        /// <summary>
        /// Whole days from DateRequested to the local clock, truncated by the int cast: 2.9 days
        /// gives 2. If DateRequested is never set, it stays DateTime.MinValue and the count is very
        /// large.
        /// </summary>
        public int DaysSinseRequest {
            get {
                return (int)(DateTime.Now - DateRequested).TotalDays;
            }
        }

        /// <summary>
        /// Nine placeholders, filled by ToString in the order of its arguments.
        /// </summary>
        private static readonly string ToStringString = "Name [{0}] Artist [{1}] Album [{2}]\nRequestCount [{3}] UserRequested [{4}]\nRequestID [{5}] GUID [{6}] DateFulfulled [{7} DateRequested [{8}]";

        public override string ToString ()
        {
            return string.Format (ToStringString, SongName, SongArtist, Album, RequestCount, CurrentUserRequested, SongRequestID, ServerGUID, DateFullfilled, DateRequested);
        }

        public DisplayObjectType GetDisplayType ()
        {
            return DisplayObjectType.SONG_REQUEST;
        }
    }
}
