/*
 * Asset type that lists zip text assets and can be created from Unity's asset menu.
 */
using UnityEngine;

namespace briraTix.Dalnodex.Internal {
	[CreateAssetMenu]
	public class DebugSongsData : ScriptableObject {
		public TextAsset[] Zips;
	}
}
