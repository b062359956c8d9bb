using UnityEngine;

namespace briraTix.Dalnodex.Utilities
{
	// is derivation of:
	// https://www.codeproject.com/Articles/1001134/Singletons-in-Csharp-and-Unity


	// Class to provide useful capabilities to other classes
	// Use like: public class Logger : MonoBehaviourSingleton<Logger>
	// or like:  public class SalesManager : MonoBehaviourSingleton<SalesManager>
	// https://gamedev.stackexchange.com/questions/116009/in-unity-how-do-i-correctly-implement-the-singleton-pattern

	// the instance is only created after the first access
	// we also have access to monobehavior

	public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{

		// our inner static object
		private static T instance;
		// our wrapper to the instance
		public static T Instance
		{
			get
			{
				// Unity's overloaded == treats a destroyed component as null. After the instance
				// is destroyed, the next access builds a new GameObject.
				if (instance == null) // first access
				{
					// kind of lazy instantiation
					GameObject GO = new GameObject(typeof(T).Name);
					instance = GO.AddComponent<T>();
				}
				return instance;
			} // return our get
		}

		/// <summary>
		/// Subclasses that override Awake must call base.Awake, or a scene-placed copy is never
		/// registered. A duplicate destroys only its component and leaves its GameObject in place.
		/// </summary>
		protected virtual void Awake()
		{
			if (instance == null)
			{
				instance = GetComponent<T>();

			}
			else
			{
				// there is already an inner instance why create another one
				DestroyImmediate(this);
			}
		}


	}



}
