// A stand-in for the Unity engine, not Unity's code: only the members that Zenrorel's scripts call
// and the host's part needs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		private static readonly List<GameObject> gameObjects = new List<GameObject>();

		public GameObject(string name)
		{
			this.name = name;
			gameObjects.Add(this);
		}

		public static GameObject Find(string name)
		{
			return gameObjects.Find(gameObject => gameObject.name == name);
		}

		/// <summary>
		/// Creates the component on this object and calls its Awake, private too, as Unity does.
		/// </summary>
		public T AddComponent<T>() where T : Component
		{
			T component = (T)Activator.CreateInstance(typeof(T));
			component.gameObject = this;
			components.Add(component);
			typeof(T).GetMethod("Awake", AnyInstance)?.Invoke(component, null);
			return component;
		}

		/// <summary>
		/// Calls the named method, private too, on each component of this object that has it.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (Component component in components.Where(component => component.gameObject == this).ToList())
				component.GetType().GetMethod(methodName, AnyInstance)?.Invoke(component, new[] { value });
		}
	}
}
