namespace briraTix.Dalnodex.Events.Models
{
	/// <summary>
	/// Posted when a session ends (focus lost or the app quits); the Orchestrator stores its
	/// length and quits the application when ApplicationIsQuitting is set.
	/// </summary>
	public class OnExperienceEnd
	{
		public bool ApplicationIsQuitting;
	}
}
