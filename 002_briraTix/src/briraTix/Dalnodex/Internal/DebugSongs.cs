/*
 * Finds a DebugSongs component in the scene on first access and caches its DebugSongsData; the
 * cache stays null, and the search repeats on each access, until one is found.
 */
using UnityEngine;

namespace briraTix.Dalnodex.Internal {
	public class DebugSongs : MonoBehaviour {
		[SerializeField] private DebugSongsData songs;

		private static DebugSongsData instance;

		public static DebugSongsData Instance {
			get {
				if (instance == null) {
					var found = FindObjectOfType<DebugSongs>();
					if (found != null) {
						instance = found.songs;
					}
				}
				return instance;
			}
		}
	}
}
