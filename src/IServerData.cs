/*
 * Defines read access to a string-keyed value map: the raw dictionary, a key check, and typed
 * getters that return nullable scalars, typed lists or nested data for a named entry.
 */
using System;
using System.Collections.Generic;

namespace Zenrorel.Net
{
	public interface IServerData
	{
		IDictionary<string, Object> Data { get; }

		bool ContainsKey (string key);

		bool? GetBoolean (string name);

		DateTime? GetDate (string name);

		double? GetDouble (string name);

		IList<double> GetDoubleList (string name);

		float? GetFloat (string name);

		IList<float> GetFloatList (string name);

		int? GetInt (string name);

		IList<int> GetIntList (string name);

		long? GetLong (string name);

		IList<long> GetLongList (string name);

		/// <summary>
		/// Nested entries come back as this same interface, so reads can descend level by level.
		/// </summary>
		IServerData GetObject (string name);

		IList<IServerData> GetObjectList (string name);

        string GetString (string name);

		IList<string> GetStringList (string name);
	}
}
