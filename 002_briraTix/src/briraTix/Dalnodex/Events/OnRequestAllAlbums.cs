using System;
using System.Collections.Generic;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Events;
namespace briraTix.Dalnodex.Events
{
	/// <summary>
	/// Declared outside briraTix.Dalnodex.Events.Models, so EventBus registers no listeners for it.
	/// </summary>
	public class OnRequestAllAlbums
	{

		public int MaxAlbumQuantity;

		public Action<bool, List<AlbumInfo>> FinishCallback;
	}
}
