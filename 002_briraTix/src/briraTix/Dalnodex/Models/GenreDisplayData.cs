/*
 * A genre's id, name, image and cover URL together with its song lists, shown as a GENRE item.
 */
using System.Collections.Generic;
using UnityEngine;
namespace briraTix.Dalnodex.Models
{
	public class GenreDisplayData : IDisplayData
	{
		public int ID { get; set;}
		public string GenreName { get; set;}
		public Sprite GenreImage{ get; set;}
		public string CoverImgUrl { get; set; }

		/// <summary>
		/// Both lists stay null until they are assigned.
		/// </summary>
		public List<SongInfo> ListOfSongInfos;
		public List<UserSong> ListOfUserSongs;

		public DisplayObjectType GetDisplayType ()
		{
			return DisplayObjectType.GENRE;
		}
	}
}
