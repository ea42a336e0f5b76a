/*
 * Reads a device's proxy string, sets a new proxy value on it, and registers it under a given
 * name, each asynchronously and cancellable.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration
{
	internal interface IDeploymentAgentClient
	{
		Task<string> GetProxyAsync(Device device, CancellationToken ct);
		Task<bool> SetProxyAsync(Device device, string proxy, CancellationToken ct);
		Task<DeploymentAgentInfo> RegisterAgentAsync(Device device, string name, CancellationToken ct);
	}
}
