/*
 * One lesson: server ids for itself, its class and its prerequisite, status flags, completion, the
 * attached user song and its order.
 */
using UnityEngine;
namespace briraTix.Dalnodex.Models
{
	public class LessonInfo
	{
		public int serverLessonInfoID { get; set; }
		public int classInfoServerID { get; set; }
		public string title { get; set; }
		public string description { get; set; }
		public int prereqLessonInfoID { get; set; }
		public string instructorName { get; set; }

		public bool isCompletedFlag { get; set; }

		public bool isAssignedFlag { get; set; }

		public bool isReviewedFlag { get; set; }

		public string feedback { get; set; }

		public float completion { get; set; }

		public UserSong userLessonSong { get; set; }

		public int orderSequence { get; set; }

		public bool isTest { get; set; }
		public bool enabled { get; set; }

		/// <summary>
		/// Joins title, description, instructor and the completed flag with spaces, so the text
		/// ends in "True" or "False".
		/// </summary>
		public override string ToString ()
		{
			return title+" "+description+" "+instructorName+" "+isCompletedFlag.ToString();
		}
	}
}
