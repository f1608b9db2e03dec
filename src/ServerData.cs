using System;
using System.Collections.Generic;

namespace Zenrorel.Net
{
	/// <summary>
	/// Class that provides helper methods for converting data away from the default objects.
	/// Extend this class instead of the ServerRequestData class when you expect data in return.
	/// </summary>
	public class ServerData : IServerData
	{
		/// <summary>
		/// Keys map to boxed values or lists exactly as supplied; nothing here converts them.
		/// </summary>
		private IDictionary<string, object> data;
		public IDictionary<string, object> Data { get => data; protected set => data = value; }

		/// <summary>
		/// An empty dictionary means every getter throws until data is assigned.
		/// </summary>
		public ServerData() : this(new Dictionary<string, object>())
		{
		}
		
		public ServerData(IDictionary<string, object> data)
		{
			// The dictionary is stored as given, so the caller and this object share it.
			Data = data;
		}

		/// <summary>
		/// Check if the specified key exists.
		/// </summary>
		/// <param name="key">The key of the object to check.</param>
		public bool ContainsKey(string key)
		{
			// Use this before any getter, since every getter indexes Data directly and throws
			// KeyNotFoundException on a missing key.
			return Data.ContainsKey(key);
		}

		/// <summary>
		/// Get the boolean value from our data object.
		/// </summary>
		/// <param name="name">The key of the item to retrieve.</param>
		public bool? GetBoolean(string name)
		{
			// The scalar getters unbox, so a null value or another boxed type throws. A nullable
			// return is still never null on success.
			return (bool)Data[name];
		}
		
		/// <summary>
		/// Get the date/time value from our data object.
		/// </summary>
		/// <param name="name">The key of the item to retrieve.</param>
		public DateTime? GetDate(string name)
		{
			return (DateTime)Data[name];
		}

		/// <summary>
		/// Get the double value from our data object.
		/// </summary>
		/// <param name="name">The key of the item to retrieve.</param>
		public double? GetDouble(string name)
		{
			// Unboxing needs the exact type: a boxed long 5 throws InvalidCastException here
			// rather than giving 5.0.
			return (double)Data[name];
		}
		
		/// <summary>
		/// Get list of doubles.
		/// </summary>
		/// <param name="name">The key of the item to retrieve.</param>
		public IList<double> GetDoubleList(string name)
		{
			// The list getters use "as", so a present key holding another type gives null. A list
			// of ints does not convert to IList<double>.
			return Data[name] as IList<double>;
		}

		/// <summary>
		/// Get the float value from our data object.
		/// </summary>
		/// <param name="name">The key of the item to retrieve.</param>
		public float? GetFloat(string name)
		{
			return (float)Data[name];
		}
		
		/// <summary>
		/// Get a list of floats.
		/// </summary>
		/// <param name="name">The key to retrieve the data for.</param>
		public IList<float> GetFloatList(string name)
		{
			return Data[name] as IList<float>;
		}

		/// <summary>
		/// Get the integer value from our data object.
		/// </summary>
		/// <param name="name">The key to retrieve the data for.</param>
		public int? GetInt(string name)
		{
			return (int)Data[name];
		}
		
		/// <summary>
		/// Get the list of ints.
		/// </summary>
		/// <param name="name">The key of the item to retrieve.</param>
		public IList<int> GetIntList(string name)
		{
			return Data[name] as IList<int>;
		}

		/// <summary>
		/// Get the long value from our data object.
		/// </summary>
		/// <param name="name">The key of the item to retrieve.</param>
		public long? GetLong(string name)
		{
			return (long)Data[name];
		}

		/// <summary>
		/// Get list of longs.
		/// </summary>
		/// <param name="name">The key of the item to retrieve.</param>
		public IList<long> GetLongList(string name)
		{
			return Data[name] as IList<long>;
		}

		/// <summary>
		/// Get data object by key.
		/// </summary>
		/// <param name="name">The key of the item to retrieve.</param>
		public IServerData GetObject(string name)
		{
			// Only values already stored as IServerData come back; a plain dictionary gives null.
			return Data[name] as IServerData;
		}
		
		/// <summary>
		/// Get list of data objects by key.
		/// </summary>
		/// <param name="name">The key of the item to retrieve.</param>
		public IList<IServerData> GetObjectList(string name)
		{
			// IList<T> is invariant, so a list of request data is read through the covariant IEnumerable.
			return Data[name] is IEnumerable<IServerData> list ? new List<IServerData>(list) : null;
		}

		/// <summary>
		/// Gets the string value of the specified key, or null.
		/// </summary>
		/// <param name="name">The key of the item to retrieve.</param>
		public string GetString(string name)
		{
			// Null is returned when the value is not a string, but a missing key still throws.
			return Data[name] as string;
		}

		/// <summary>
		/// Get a list of strings from key.
		/// </summary>
		/// <param name="name">The key of the item to retrieve.</param>
		public IList<string> GetStringList(string name)
		{
			return Data[name] as IList<string>;
		}
	}
}
