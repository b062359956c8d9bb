/*
 * Three events: a version check, a fulfilled song and an available update.
 * OnVersionUpdateAvailable starts with a default info object, so its field is not null unless
 * reassigned.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestCheckVersionUpdateAvailable
	{
		public string UserEmail;
	}

	public class OnSendFulfilled
	{
		public string FulfilledSongServerGUID;
	}

	public class OnVersionUpdateAvailable
	{
		public VersionUpdateAvailableInfo VersionUpdateInfo = new VersionUpdateAvailableInfo ();

	}
}
