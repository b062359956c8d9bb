namespace briraTix.Dalnodex.Events.Models
{
	/// <summary>
	/// Posted when the player's metronome is switched on or off.
	/// </summary>
	public class OnMetronomeOn
	{
		public bool TurnedOn;
	}
}
