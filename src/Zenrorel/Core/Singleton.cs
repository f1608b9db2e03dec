using UnityEngine;

namespace Zenrorel.Core
{
	/// <summary>
	/// A singleton that should only have one instance.
	/// All subclasses should be attached to a GameObject to initialize them.
	/// </summary>
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		/// <summary>
		/// Static fields of a generic class are separate for each closed type, so every T has its
		/// own instance and its own flag.
		/// </summary>
		protected static T instance = null;

		/// <summary>
		/// The T attached to a GameObject, else a T added to a new GameObject named after T, so
		/// that SendMessage to that name reaches it. Null once IsDestroyed.
		/// </summary>
		public static T Instance
		{
			get
			{
				if (isDestroyed) return null;
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
					if (instance == null) instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				return instance;
			}
		}
		
		public static bool IsDestroyed { get { return isDestroyed; } }
		private static bool isDestroyed = false;
		
		protected virtual void OnDestroy()
		{
			// Clearing the reference stops later reads from reaching a destroyed object.
			instance = null;
			// No code shown here sets this back to false once a T is torn down or the game quits.
			isDestroyed = true;
			
			Debug.LogWarning(typeof(T) + " [Singleton] is destroyed");
		}
		
		protected virtual void OnApplicationQuit ()
		{
			instance = null;
			isDestroyed = true;
			
			Debug.LogWarning(typeof(T) + " [Singleton] application quit");
		}
	}
}
