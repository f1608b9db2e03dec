/*
 * Declares a request carrying a service id and a payload, whose Send hands a typed response to a
 * callback.
 */
using System;
using System.Collections.Generic;

namespace Zenrorel.Net
{
	public interface IServerRequest<IN, OUT>
		where IN : IServerRequest<IN, OUT>
		where OUT : IServerResponse
	{
		string ServiceId { get; set; }

		IDictionary<string, Object> Data { get; }

		void Send (Action<OUT> response);
	}
}
