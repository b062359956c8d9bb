/*
 * Update prompt data that defaults to no message, version "0.0.0" and a stock question.
 */
namespace briraTix.Dalnodex.Models
{
	public class VersionUpdateAvailableInfo
	{
		public bool shouldShowMessage;

		public string version = "0.0.0";
		public string updateText = "Would you like to update to the latest version?";
	}
}
