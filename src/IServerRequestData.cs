/*
 * Extends the read interface with adders that store a value under a key and return a request-data
 * instance, so calls can be chained to build a payload. Reads and writes go through one interface,
 * so a payload built this way can also be queried with the inherited getters.
 */
using System;
using System.Collections.Generic;

namespace Zenrorel.Net
{
	public interface IServerRequestData : IServerData
	{
		IServerRequestData Add (string key, Object value);

		IServerRequestData AddBoolean (string key, bool value);

		IServerRequestData AddDate (string key, DateTime value);

		/// <summary>
		/// Takes JSON text as a string for an entry meant to be handled as an object.
		/// </summary>
		IServerRequestData AddJSONStringAsObject (string key, string value);

		/// <summary>
		/// Separate overloads for double, float, int and long let callers pass each number without
		/// converting it first.
		/// </summary>
		IServerRequestData AddNumber (string key, double value);

		IServerRequestData AddNumber (string key, float value);

		IServerRequestData AddNumber (string key, int value);

		IServerRequestData AddNumber (string key, long value);

		IServerRequestData AddNumberList (string key, IList<double> value);

		IServerRequestData AddNumberList (string key, IList<float> value);

		IServerRequestData AddNumberList (string key, IList<int> value);

		IServerRequestData AddNumberList (string key, IList<long> value);

		/// <summary>
		/// Nested values are themselves request data, so payloads can be built as trees.
		/// </summary>
		IServerRequestData AddObject (string key, IServerRequestData value);

		IServerRequestData AddObjectList (string key, IList<IServerRequestData> value);

        IServerRequestData AddString (string key, string value);

		IServerRequestData AddStringList (string key, IList<string> value);
	}
}
