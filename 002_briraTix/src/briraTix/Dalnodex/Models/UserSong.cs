/*
 * A user's copy of a catalog song, with favorite flag, transaction date, local file path and
 * lesson status fields. It sorts favorites first and then by song name. Its identity is the
 * SongInfo GUID, which equality, hashing and ToString read, so SongInfo must be set before those
 * are used.
 */
using System;
namespace briraTix.Dalnodex.Models
{
    public class UserSong : IDisplayData, IComparable, IEquatable<UserSong>
    {
		public string UserProfileGuid { get; set; }

		public bool FavoriteFlag { get; set; }

		public DateTime TransactionDate { get; set; }

		public SongInfo SongInfo { get; set; }

		public string LocalFilePath { get; set; }

		public bool enabled = true;


		public string feedback {
			get;
			set;
		}

		/// <summary>
		/// Throws for anything that is not a UserSong. The favorite comparison is reversed, so a
		/// favorite sorts before a non-favorite. Ties fall to a culture-sensitive comparison of
		/// song names, e.g. non-favorites "Blue" and "Amber" put "Amber" first.
		/// </summary>
		public int CompareTo (object otherObject)
		{

			UserSong otherUserSong = otherObject as UserSong;

			if (otherUserSong == null) {
				throw new System.Exception ("Not comparing the same types. I am [" + typeof(UserSong) + "] and the other is [" + otherObject.GetType () + "]");
			}

			int compareResult = otherUserSong.FavoriteFlag.CompareTo (FavoriteFlag);
			//favorite ones should be printed first
			if (compareResult != 0) {
				return compareResult;
			}
			return (SongInfo.SongName.CompareTo (otherUserSong.SongInfo.SongName));
		}

		public override bool Equals (object obj)
		{
			if (obj == null)
				return false;

			var other = obj as UserSong;

			if (other == null)
				return false;

			return Equals(other);
		}

		/// <summary>
		/// Hash and equality both key on SongInfo.ServerGUID, so songs with the same GUID collapse
		/// in sets and dictionaries; a song with no GUID yet hashes as 0. SongInfo must be set.
		/// </summary>
		public override int GetHashCode ()
		{
			return SongInfo.ServerGUID == null ? 0 : SongInfo.ServerGUID.GetHashCode ();
		}

		#region IEquatable implementation

		/// <summary>
		/// Returns false whenever this song's GUID is null or empty, even against itself, so
		/// List.Contains and Remove cannot find such a song. Otherwise only GUIDs are compared;
		/// favorite, dates and path are ignored.
		/// </summary>
		public bool Equals (UserSong other)
		{
			if (other == null || string.IsNullOrEmpty(this.SongInfo.ServerGUID))
				return false;

			return this.SongInfo.ServerGUID.Equals (other.SongInfo.ServerGUID);
		}

		#endregion

		public override string ToString ()
		{
			return SongInfo.SongName + "<" + SongInfo.ServerGUID + "> Favorite <" + FavoriteFlag.ToString () + "> TransactionDate <" + TransactionDate + ">\n" + SongInfo.ToString ();
		}

		/// <summary>
		/// Copies five properties, and SongInfo is shared by reference. The enabled, feedback and
		/// status fields keep their current values.
		/// </summary>
		public void CloneValues (UserSong p_userSong)
		{
			this.UserProfileGuid = p_userSong.UserProfileGuid;
			this.FavoriteFlag = p_userSong.FavoriteFlag;
			this.TransactionDate = p_userSong.TransactionDate;
			this.SongInfo = p_userSong.SongInfo;
			this.LocalFilePath = p_userSong.LocalFilePath;
		}

        public briraTix.Dalnodex.Enum.CreationOptionsMasked.CreationOptionsMaskedEnum creationOptionsMasked;

		public bool hasBeenNotifiedIfRequested;

		public bool isCompleted;

		public bool isReviewed;

		public bool isAssigned;
		public DateTime dateFulfilledIfRequested;

        public DisplayObjectType GetDisplayType ()
        {
            return DisplayObjectType.USER_SONG;
        }
    }
}
