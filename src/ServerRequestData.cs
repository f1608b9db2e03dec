/*
 * Builds a request payload by writing into the Data dictionary inherited from ServerData. Every
 * adder calls Data.Add with the given key and value and returns this, so calls chain into one
 * expression such as new ServerRequestData().AddString("a", s).AddNumber("b", 1). Under the
 * IDictionary.Add contract, a null key or a key already present throws rather than overwriting,
 * and the chain stops at that call.
 */
using System;
using System.Collections.Generic;

namespace Zenrorel.Net
{
	public class ServerRequestData : ServerData, IServerRequestData
	{
		public ServerRequestData ()
		{
		}

		public ServerRequestData (IDictionary<string, Object> data) : base (data)
		{
		}

		/// <summary>
		/// Stores the value as given; the typed adders below do the same and differ only in which
		/// argument types the compiler accepts.
		/// </summary>
		public IServerRequestData Add (string key, Object value)
		{
			Data.Add (key, value);
			return this;
		}

		public IServerRequestData AddBoolean (string key, bool value)
		{
			Data.Add (key, value);
			return this;
		}

		public IServerRequestData AddDate (string key, DateTime value)
		{
			Data.Add (key, value);
			return this;
		}

		/// <summary>
		/// The JSON text is stored as a plain string; nothing in this method parses or checks it.
		/// </summary>
		public IServerRequestData AddJSONStringAsObject (string key, string value)
		{
			Data.Add (key, value);
			return this;
		}

		/// <summary>
		/// Value types such as this double are boxed into Object, and the boxed value keeps its
		/// runtime type.
		/// </summary>
		public IServerRequestData AddNumber (string key, double value)
		{
			Data.Add (key, value);
			return this;
		}

		public IServerRequestData AddNumber (string key, float value)
		{
			Data.Add (key, value);
			return this;
		}

		public IServerRequestData AddNumber (string key, int value)
		{
			Data.Add (key, value);
			return this;
		}

		public IServerRequestData AddNumber (string key, long value)
		{
			Data.Add (key, value);
			return this;
		}

		public IServerRequestData AddNumberList (string key, IList<double> value)
		{
			Data.Add (key, value);
			return this;
		}

		public IServerRequestData AddNumberList (string key, IList<float> value)
		{
			Data.Add (key, value);
			return this;
		}

		public IServerRequestData AddNumberList (string key, IList<int> value)
		{
			Data.Add (key, value);
			return this;
		}

		public IServerRequestData AddNumberList (string key, IList<long> value)
		{
			Data.Add (key, value);
			return this;
		}

		public IServerRequestData AddObject (string key, IServerRequestData value)
		{
			Data.Add (key, value);
			return this;
		}

		public IServerRequestData AddObjectList (string key, IList<IServerRequestData> value)
		{
			Data.Add (key, value);
			return this;
		}

		public IServerRequestData AddString (string key, string value)
		{
			Data.Add (key, value);
			return this;
		}

		public IServerRequestData AddStringList (string key, IList<string> value)
		{
			Data.Add (key, value);
			return this;
		}
	}
}
