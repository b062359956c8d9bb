/*
 * Event carrying a user image as a Unity Texture2D.
 */
using UnityEngine;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnUserImageDownloaded
	{
		public Texture2D UserImage;
	}
}
