using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration
{
	/// <summary>
	/// Service for performing specific operations on a deployment agent.
	/// Used primarily when configuring NorraRia.
	/// </summary>
	internal interface IDeploymentAgentService
	{
		/// <summary>
		/// Sets the proxy on the device in the following format: [serviceHost]:[servicePort].
		/// </summary>
		/// <param name="device">Device to perform the operation on.</param>
		/// <param name="ct">An optional cancellation token.</param>
		/// <returns>True if successful.</returns>
		Task<bool> SetProxyAsync(Device device, CancellationToken ct);

		/// <summary>
		/// Registers a device for connectivity with NorraRia via a credentialless mechanism.
		/// </summary>
		/// <param name="device">Device to perform the operation on.</param>
		/// <param name="ct">An optional cancellation token.</param>
		Task<DeploymentAgentInfo> RegisterAgentAsync(Device device, CancellationToken ct);
	}
}
