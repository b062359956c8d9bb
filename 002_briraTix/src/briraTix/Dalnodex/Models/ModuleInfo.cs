/*
 * A module grouping lesson topics, with difficulty, prerequisite, completion and video link.
 * Display code treats it as a HEADER item.
 */
using System.Collections.Generic;

namespace briraTix.Dalnodex.Models
{
	public class ModuleInfo : IDisplayData
	{
		public int ID { get; set;}
		public string Title { get; set;}
		public string Description { get; set;}
		public int Difficulty { get; set;}
		public int PreRequiredModuleID { get; set;}
		public int OrderSequence;
		public bool Enabled { get; set;}
		/// <summary>
		/// The topic list starts empty rather than null.
		/// </summary>
		public List<LessonTopicInfo> ListTopicInfo = new List<LessonTopicInfo>();

		public float Completion { get; set;}
		public string videoURL { get; set; }
		public string videoType { get; set; }

		public DisplayObjectType GetDisplayType ()
		{
			return DisplayObjectType.HEADER;
		}
	}
}
