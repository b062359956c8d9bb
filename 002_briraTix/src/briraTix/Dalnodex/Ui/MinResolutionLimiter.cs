using briraTix.Dalnodex.Utilities;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace briraTix.Dalnodex.Ui
{
	/// <summary>
	/// Holds an overlay canvas and a minimum size, 800 by 600 by default.
	/// </summary>
	public class MinResolutionLimiter : MonoBehaviour
	{
		[SerializeField]
		private Canvas overlayCanvas;

		[SerializeField]
		private Vector2Int minResolution = new Vector2Int(800, 600);
	}
}
