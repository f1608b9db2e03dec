/*
 * Base for service requests that holds a service id and a dictionary of named attributes, which
 * the SetAttribute overloads fill and return as IN so that calls can chain. Subclasses implement
 * Send, which receives a callback that takes the OUT response.
 */
using System;
using System.Collections.Generic;

namespace Zenrorel.Net
{
	/// <summary>
	/// Generic class for any request whether it be to any service.
	/// </summary>
	/// <typeparam name="IN">The type of the request data.</typeparam>
	/// <typeparam name="OUT">The type of the response data, or IServerResponse interface.</typeparam>
	public abstract class ServerRequest<IN, OUT> : IServerRequest<IN, OUT>
	where IN : class, IServerRequest<IN, OUT>
	where OUT : IServerResponse
	{
		private string serviceId;
		private IDictionary<string, object> data;
		public virtual string ServiceId { get => serviceId; set => serviceId = value; }
		/// <summary>
		/// Only this class can replace the dictionary, and each constructor starts it empty.
		/// </summary>
		public virtual IDictionary<string, object> Data { get => data; private set => data = value;  }

		public abstract void Send(Action<OUT> response);
		
		public ServerRequest()
		{
			Data = new Dictionary<string, object>();
		}
		
		public ServerRequest(string serviceId)
		{
			ServiceId = serviceId;
			Data = new Dictionary<string, object>();
		}
		
		public virtual IN SetAttribute(string key, IServerRequestData value)
		{
			// Dictionary.Add throws on a null key or on a key already present, so each attribute
			// name can be set only once per request.
			Data.Add(key, value);
			// The as cast gives null when the runtime type is not IN.
			return this as IN;
		}
		
		public virtual IN SetAttribute(string key, int value)
		{
			Data.Add(key, value);
			return this as IN;
		}
		
		public virtual IN SetAttribute(string key, IList<IServerRequestData> value)
		{
			Data.Add(key, value);
			return this as IN;
		}
		
		public virtual IN SetAttribute(string key, IList<int> value)
		{
			Data.Add(key, value);
			return this as IN;
		}

		public virtual IN SetAttribute(string key, IList<long> value)
		{
			Data.Add(key, value);
			return this as IN;
		}

		public virtual IN SetAttribute(string key, IList<string> value)
		{
			Data.Add(key, value);
			return this as IN;
		}

		public virtual IN SetAttribute(string key, long value)
		{
			Data.Add(key, value);
			return this as IN;
		}

		public virtual IN SetAttribute(string key, string value)
		{
			Data.Add(key, value);
			return this as IN;
		}
	}
}
