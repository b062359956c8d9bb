/*
 * A producer's contact, location, profile text, status dates and ids, shown as a PRODUCER_INFO
 * item.
 */
using System;
namespace briraTix.Dalnodex.Models
{
	public class ProducerInfo : IDisplayData
	{
		public string email;
		public string honorific;
		public string firstName;
		public string lastName;
		public string phoneNumber;
		public string city;
		public string state;
		public string countryCode;
		public string photoURI;
		public string background;
		public string work;
		public bool active;
		public DateTime activationDate;
		public DateTime creationDate;
		public DateTime exclusionDate;
		public string externalLink;

		public int studioId;

		public int stageId;

		/// <summary>
		/// Joins first and last name with one space. A missing part still leaves the space, e.g.
		/// "A" and null give "A ".
		/// </summary>
		public string GetFullName ()
		{
			return firstName + " " + lastName;
		}

		public DisplayObjectType GetDisplayType ()
		{
			return DisplayObjectType.PRODUCER_INFO;
		}

	}
}
