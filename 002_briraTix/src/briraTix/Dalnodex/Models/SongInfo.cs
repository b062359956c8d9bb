/*
 * Catalog data for one song, with two normalizations. An empty version falls back to a default,
 * and the language used for filtering is lower-cased, or "All" when none is set.
 */
using System;
using System.Collections.Generic;

namespace briraTix.Dalnodex.Models
{
	public class SongInfo : IDisplayData
	{
		/// <summary>
		/// Members carry explicit values 2 to 6, so stored numbers map to tags by value, not by
		/// position.
		/// </summary>
		public enum TagName {
			Jingle = 2,
			BGM= 3,
			Movie = 4,
			Album = 5,
			Beginner = 6
		}

		public string TabCreator { get; set; }

		public string SongName { get; set; }

		public string Artist { get; set; }

		public string MovieName { get; set; }

		public string Genre { get; set; }

		public string MusicDirector { get; set; }

		public int Year { get; set; }

		public string AlbumArtUrl { get; set; }

		public string AlbumArtThumbnailURI { get; set; }

		public string Lyricist { get; set; }

		public string Language { get; set; }

		public bool MidiAvailable { get; set; }

		public bool IsLessonFlag { get; set; }

		public string ServerGUID { get; set; }

		public int DownloadedTimes { get; set; }

		public bool IsInAlbum { get; set; }

		private string version;

		public int LessonServerGUID = -1;

		public bool ShouldDisplayLarge;
		public bool IsPremium;

		public string Version {
			get{
				return this.version;
			}
			// Null or empty input becomes "2.2", so once assigned, Version is never empty; before
			// any assignment it is null.
			set{
				if(string.IsNullOrEmpty (value))
				{
					this.version = "2.2";
				}
				else
				{
					this.version = value;
				}

			}
		}

		public List<TagName> TagList { get; set; }

        public override string ToString ()
        {
            return SongName + " " + Artist + " " + ServerGUID + "\n"+AlbumArtThumbnailURI + " "+Language;
        }

        public DisplayObjectType GetDisplayType ()
        {
            return DisplayObjectType.SONG_INFO;
        }

		/// <summary>
		/// Lower-cases Language, e.g. "English" gives "english"; a null or empty Language gives
		/// "All".
		/// </summary>
		public string UserSongLanguage {
			get
			{
				if(string.IsNullOrEmpty(Language))
				{
					return "All";
				}

				return Language.ToLower ();
			}
		}
	}
}
