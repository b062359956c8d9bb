/*
 * Data for one class: identity, text, progress, modules, lessons, producer and video link. It is
 * shown as a CLASS_PRODUCER_INFO item.
 */
using UnityEngine;
using System.Collections.Generic;

namespace briraTix.Dalnodex.Models
{
	/// <summary>
	/// Hold info about a single Class.
	/// </summary>
 	public class ClassInfo : IDisplayData
	{
		public int serverID { get; set; }

		public int producerId { get; set; }
		public string title { get; set; }
		public string description { get; set; }

		public string classArtUri { get; set; }
		public bool isActive { get; set; }

		public bool isCompleted { get; set; }

		public int orderSequence { get; set; }

		public float completion { get; set; }

		/// <summary>
		/// Both lists start empty rather than null.
		/// </summary>
		public List<ModuleInfo> moduleList = new List<ModuleInfo>();

		public List<LessonInfo> lessonsList = new List<LessonInfo>();
		public bool isUserEnrolled { get; set; }

		public ProducerInfo classProducer;

		public string videoURL { get; set; }
		public string videoType { get; set; }

		/// <summary>
		/// Joins title and description with a space, e.g. "Intro" and "Chords" give "Intro Chords".
		/// </summary>
		public override string ToString ()
		{
			return title+" "+description;
		}

		public DisplayObjectType GetDisplayType ()
		{
			return DisplayObjectType.CLASS_PRODUCER_INFO;
		}
	}
}
