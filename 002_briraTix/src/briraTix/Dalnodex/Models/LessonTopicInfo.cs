/*
 * A lesson topic with grade, difficulty, prerequisite, completion and lessons, shown as a
 * TOPIC_INFO item.
 */
using System.Collections.Generic;

namespace briraTix.Dalnodex.Models
{
	public class LessonTopicInfo : IDisplayData
	{

		public int ID { get; set;}
		public string Title { get; set;}
		public string Description { get; set;}
		public string Grade { get; set;}
		public int Difficulty { get; set;}
		public int PreRequiredTopicID { get; set;}
		/// <summary>
		/// A field rather than a property like its neighbours, so property-only serializers skip
		/// it.
		/// </summary>
		public int OrderSequence;
		public bool Enabled { get; set;}
		/// <summary>
		/// Starts empty rather than null.
		/// </summary>
		public List<LessonInfo> LessonList = new List<LessonInfo>();

		public float Completion { get; set;}

		public bool AssignementExists { get; set; }

		public string videoURL { get; set; }
		public string videoType { get; set; }

		public DisplayObjectType GetDisplayType ()
		{
			return DisplayObjectType.TOPIC_INFO;
		}
	}
}
