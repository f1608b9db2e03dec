// A stand-in for the Unity engine, not Unity's code: only the members that Zenrorel's scripts call.
using System;
using System.Collections;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
	}

	public sealed class Coroutine
	{
	}

	public class MonoBehaviour : Component
	{
		/// <summary>
		/// Calls the named method of this component, private too, after time seconds.
		/// </summary>
		public void Invoke(string methodName, float time)
		{
			Task.Delay(TimeSpan.FromSeconds(time)).ContinueWith(_ =>
				GetType().GetMethod(methodName, GameObject.AnyInstance).Invoke(this, null));
		}

		/// <summary>
		/// Runs the routine through to its end at once; every WWW of the stand-in is done when made.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			while (routine.MoveNext())
			{
			}
			return new Coroutine();
		}
	}
}
