// A stand-in for the Unity engine, not Unity's code: only the members that Zenrorel's scripts call
// and the host's part needs. The one scene is a list of components that are never unloaded.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal static readonly List<Component> components = new List<Component>();

		public string name { get; set; }

		/// <summary>
		/// The stand-in never unloads a scene, so there is nothing to do.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
		}

		/// <summary>
		/// The first live component of type T, or null.
		/// </summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			return components.OfType<T>().FirstOrDefault();
		}
	}
}
