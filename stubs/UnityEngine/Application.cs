// A stand-in for the Unity engine, not Unity's code: the web page that the player runs in is a Jint
// engine, and the page's unityInstance.SendMessage(objectName, methodName, value) reaches the
// GameObject of that name.
using System;
using System.IO;

using Jint;

namespace UnityEngine
{
	public static class Application
	{
		internal static Engine page = new Engine();

		/// <summary>
		/// Starts a new page and runs the script files in it; a relative path is taken from the
		/// program's folder.
		/// </summary>
		public static void OpenPage(params string[] scriptFiles)
		{
			page = new Engine();
			page.SetValue("unityInstance", new UnityInstance());
			foreach (string scriptFile in scriptFiles)
				page.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, scriptFile)));
		}

		public static void ExternalEval(string script)
		{
			page.Execute(script);
		}

		/// <summary>
		/// Calls the page's function of that dotted name with the args as JS values.
		/// </summary>
		public static void ExternalCall(string functionName, params object[] args)
		{
			page.Invoke(page.Evaluate(functionName), args);
		}

		/// <summary>
		/// A page value as a .NET object, for the host's part to read what the page holds.
		/// </summary>
		public static object Evaluate(string expression)
		{
			return page.Evaluate(expression).ToObject();
		}

		private sealed class UnityInstance
		{
			public void SendMessage(string objectName, string methodName, object value)
			{
				GameObject.Find(objectName).SendMessage(methodName, value);
			}
		}
	}
}
