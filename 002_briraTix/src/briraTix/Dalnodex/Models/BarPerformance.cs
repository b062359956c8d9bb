/*
 * Holds a tempo value and a pitch value for one bar, each with a color string.
 */
namespace briraTix.Dalnodex.Models
{
	public class BarPerformance
	{
		
		public float tempoValue;	
		public float pitchValue;
        
        public string pitchColor;
        public string tempoColor;
	}
}
