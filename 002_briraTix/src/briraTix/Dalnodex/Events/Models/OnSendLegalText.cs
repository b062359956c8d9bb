/*
 * Event carrying the legal text as a single string.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendLegalText
	{
		public string LegalText;
	}
}
