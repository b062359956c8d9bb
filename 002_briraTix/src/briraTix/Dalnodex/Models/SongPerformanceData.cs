/*
 * Performance result with a message, extra key-value data and per-bar entries. Only the dictionary
 * starts non-null.
 */
using System.Collections.Generic;

namespace briraTix.Dalnodex.Models
{
	public class SongPerformanceData
	{
		public string message;
		public Dictionary<string, string> additionalData = new Dictionary<string, string> ();
		public BarPerformance[] barsData;
		public SongPerformanceData ()
		{
		}
	}
}
