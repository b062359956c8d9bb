/*
 * Event carrying the new speed and tempo values as floats.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnSpeedChanged
	{
		public float speedValue;
		public float tempoValue;
	}
}
