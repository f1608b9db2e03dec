/*
 * Declares a converter that turns read-only server data into an output of type T.
 */
namespace Zenrorel.Net
{
	public interface IServerDataSerializer<T>
	{
		T Serialize(IServerData data);
	}
}
