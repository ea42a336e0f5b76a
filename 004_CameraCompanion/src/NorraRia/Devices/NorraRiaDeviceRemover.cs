/*
 * Removes cameras and their communication agents from NorraRia, either one camera as a step of the
 * remove-camera chain or every device and agent in a folder. For one camera, the device is looked
 * up by serial number, then RemoveDeviceAndAgentAsync deletes the device before its agent and
 * stops at the first failure. The folder-wide path first removes each listed device with its agent
 * concurrently, then removes each agent id still listed in the folder, and reports failure if
 * either stage fails.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.Operations.RemoveCameras;
using CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras;
using RemoveCameraOptions = CameraCompanion.Configuration.RemoveCameraOptions;
using CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration;
using CameraCompanion.Wrappers.Connect.Devices;
using Common.FeatureToggling;

namespace CameraCompanion.NorraRia.Devices
{
	/// <summary>
	/// Removes a camera from NorraRia together with its communication agent, as one step of the
	/// remove-camera operation chain.
	/// </summary>
	internal class NorraRiaDeviceRemover : INorraRiaDeviceRemover
	{
		private readonly IDevicesClientWrapper devicesClientWrapper;
		private readonly ICommunicationAgentService communicationAgentService;
		private readonly IFeatureToggleService featureToggleService;

		public NorraRiaDeviceRemover(
			IDevicesClientWrapper devicesClientWrapper,
			ICommunicationAgentService communicationAgentService,
			IFeatureToggleService featureToggleService)
		{
			this.devicesClientWrapper = devicesClientWrapper;
			this.communicationAgentService = communicationAgentService;
			this.featureToggleService = featureToggleService;
		}

		public OperationOrder OperationOrder => OperationOrder.RemoveNorraRiaCamera;

		/// <summary>
		/// Runs only while the NorraRia feature toggle is on, whatever the camera or options.
		/// </summary>
		public Task<bool> ShouldExecuteAsync(Camera camera, RemoveCameraOptions options) => Task.FromResult(featureToggleService.NorraRiaIsEnabled);

		public async Task<bool> ExecuteAsync(Camera camera, RemoveCameraOptions options, CancellationToken ct)
		{
			camera.RequiresNotNull();
			Log.Info($"Removing {camera} from NorraRia and its agent.");

			// A null result counts as not found and fails the step without trying to remove any
			// agent.
			var device = await devicesClientWrapper.GetDeviceAsync(camera.SerialNumber, ct);
			if (device == null)
			{
				Log.Warn($"Could not remove {camera}");
				return false;
			}

			return await RemoveDeviceAndAgentAsync(device, ct);
		}

		public async Task<bool> RemoveAllDevicesInSiteAsync(string folderId, CancellationToken ct)
		{
			folderId.RequiresNotNullOrWhiteSpace();
			Log.Info($"Removing all devices in site {folderId}");

			// Both stages run even when the first fails, so agents left behind by a failed device
			// removal are still targeted by the second stage.
			var removeAllDevicesSuccess = await RemoveAllDevicesAsync(folderId);
			var removeAllAgentsSuccess = await RemoveAllAgentsAsync(folderId, ct);
			if (!removeAllDevicesSuccess || !removeAllAgentsSuccess)
			{
				Log.Warn($"Could not remove all devices in site {folderId}. " +
				         $"All devices removed: {removeAllDevicesSuccess}, " +
				         $"all agents removed: {removeAllAgentsSuccess}");
				return false;
			}

			return true;
		}

		/// <summary>
		/// A null device list means the listing failed and counts as failure. The removals run
		/// concurrently and are not cancellable.
		/// </summary>
		private async Task<bool> RemoveAllDevicesAsync(string folderId)
		{
			var allDevices = await devicesClientWrapper.GetDevicesAsync(folderId, default);
			if (allDevices is null)
			{
				return false;
			}

			// An empty device list yields true, since All over no results is true.
			return (await Task.WhenAll(allDevices.Select(device => RemoveDeviceAndAgentAsync(device, default)).ToList())).All(r => r);
		}

		private async Task<bool> RemoveAllAgentsAsync(string folderId, CancellationToken ct)
		{
			// Null here means the query failed, so it is reported as failure.
			var agents = await communicationAgentService.GetAllAgentIdsInFolderAsync(folderId, ct);
			if (agents is null)
			{
				return false;
			}

			// All removals start at once; one failed agent does not stop the others, but it makes
			// the result false.
			return (await Task.WhenAll(agents.Select(agentId => communicationAgentService.RemoveAgentAsync(agentId, ct)).ToList())).All(r => r);
		}

		private async Task<bool> RemoveDeviceAndAgentAsync(NorraRiaDeviceInfo norraRiaDeviceInfo, CancellationToken ct)
		{
			Log.Info($"Removing device {norraRiaDeviceInfo.SerialNumber} from NorraRia.");
			// The device goes first; if its removal fails, the agent is kept, so this method never
			// removes the agent of a device still in NorraRia.
			if (!await devicesClientWrapper.RemoveDeviceAsync(norraRiaDeviceInfo.SerialNumber, ct))
			{
				return false;
			}

			// A failure here leaves the device removed but its agent in place, and the whole call
			// reports false.
			if (!await communicationAgentService.RemoveAgentAsync(norraRiaDeviceInfo.AgentId, ct))
			{
				return false;
			}

			Log.Info("Successfully removed device " + norraRiaDeviceInfo.SerialNumber + " from NorraRia.");
			return true;
		}
	}
}
