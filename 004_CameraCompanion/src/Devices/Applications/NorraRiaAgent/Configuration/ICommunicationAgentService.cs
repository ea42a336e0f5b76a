using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Common.Net;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration
{
	/// <summary>
	/// Interface for the service registering and setup of a NorraRia communication
	/// agent.
	/// </summary>
	internal interface ICommunicationAgentService
	{
		/// <summary>
		/// Configures the agent based on the signed in account and registration on the
		/// cloud. The name of the agent shares the same as device serial. This method
		/// only return when configuration has been finished. If communication agent has
		/// been configured, it resets the communication agent first.
		/// </summary>
		/// <param name="device">The device we want to claim.</param>
		/// <param name="deploymentAgentInfo">The deployment agent.</param>
		/// <param name="folderId">The id of the folder the agents should belong to.</param>
		/// <param name="ct">Cancellation token.</param>
		/// <returns>The claimed agent info or null.</returns>
		Task<CommunicationAgent> ClaimAgentAsync(Device device, DeploymentAgentInfo deploymentAgentInfo, string folderId, CancellationToken ct);

		/// <summary>
		/// Sets the default credentials for the communication agent.
		/// </summary>
		/// <param name="agentId">The id of the agent to configure.</param>
		/// <param name="credentials">The credentials.</param>
		/// <param name="ct">Cancellation token.</param>
		/// <returns>True if successful.</returns>
		Task<bool> SetAgentDefaultCredentialsAsync(string agentId, NetworkCredential credentials, CancellationToken ct);

		/// <summary>
		/// Remove an agent from the NorraRia folder.
		/// </summary>
		/// <param name="agentId">The id of the agent to remove.</param>
		/// <param name="ct">Cancellation token.</param>
		/// <returns>True if successful.</returns>
		Task<bool> RemoveAgentAsync(string agentId, CancellationToken ct);

		/// <summary>
		/// Set credentials for a device via the provided agent.
		/// </summary>
		/// <param name="agentId">The id of the agent to set the credentials on.</param>
		/// <param name="deviceSerial">The serial number of the device to configure.</param>
		/// <param name="credentials">Updated credentials.</param>
		/// <param name="ct">Cancellation token.</param>
		/// <returns>True if successful.</returns>
		Task<bool> SetDeviceCredentialsOnAgentAsync(string agentId, string deviceSerial, NetworkCredential credentials, CancellationToken ct);

		/// <summary>
		/// Get all agents in the folder identified by folder id.
		/// </summary>
		/// <param name="folderId">The id of the folder the agents should be queried from.</param>
		/// <param name="ct">Cancellation token.</param>
		/// <returns>A list of agent ids or null if failed.</returns>
		Task<IEnumerable<string>> GetAllAgentIdsInFolderAsync(string folderId, CancellationToken ct);
	}
}
