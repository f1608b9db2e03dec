/*
 * Declares a server reply: request id, success flag, message and readable data.
 */
namespace Zenrorel.Net
{
	public interface IServerResponse
	{
		string RequestId { get; }

		bool Success { get; }

		IServerData Data { get; }

		string Message { get; }
	}
}
