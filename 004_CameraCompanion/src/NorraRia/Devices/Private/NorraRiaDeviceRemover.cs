/*
 * Removes cameras from NorraRia together with their communication agents, both as one step of
 * camera removal and for a whole site folder. As a remove-camera operation, it runs only while the
 * NorraRia feature toggle is on. For one camera, it resolves the device by serial number through
 * IDevicesService, then removes the device and afterwards its agent. For a site, it lists the
 * folder's devices and removes each with its agent, then lists and removes the agents still in the
 * folder. Both phases always run, and the result is true only if both succeed.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Utils;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration;
using CameraCompanion.Configuration.Operations.CreateCameraLocation;
using CameraCompanion.Configuration.Operations.RemoveCameras;
using CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras;
using CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration;
using Common;
using Common.FeatureToggling;


namespace CameraCompanion.NorraRia.Devices.Private
{
    internal class NorraRiaDeviceRemover : INorraRiaDeviceRemover, IRemoveCameraOperation
    {
        private readonly IDevicesService norraRiaDevicesService;
        private readonly ICommunicationAgentService communicationAgentService;
        private readonly IFeatureToggleService featureToggleService;

        public NorraRiaDeviceRemover(IDevicesService norraRiaDevicesService, ICommunicationAgentService communicationAgentService, IFeatureToggleService featureToggleService)
        {
            this.norraRiaDevicesService = norraRiaDevicesService;
            this.communicationAgentService = communicationAgentService;
            this.featureToggleService = featureToggleService;
        }

        /// <summary>
        /// Places this step at the RemoveNorraRiaCamera position among the remove-camera
        /// operations.
        /// </summary>
        public OperationOrder OperationOrder => OperationOrder.RemoveNorraRiaCamera;

        /// <summary>
        /// Decided by the toggle alone; the camera and options do not affect it.
        /// </summary>
        public Task<bool> ShouldExecuteAsync(Camera camera, RemoveCameraOptions options)
        {
            return Task.FromResult(featureToggleService.NorraRiaIsEnabled);
        }

        public async Task<bool> ExecuteAsync(Camera camera, RemoveCameraOptions options, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);

            Log.Info($"Removing {camera} from NorraRia and its agent.");

            // Returns null when the serial number has no cached id in DevicesService or the fetch
            // fails, and both cases end in false here.
            var norraRiaDevice = await norraRiaDevicesService.GetDeviceAsync(camera.SerialNumber, ct);

            if (norraRiaDevice == null)
            {
                Log.Warn($"Could not remove {camera}");
                return false;
            }

            return await RemoveDeviceAndAgentAsync(norraRiaDevice, ct);
        }

        public async Task<bool> RemoveAllDevicesInSiteAsync(string folderId, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(folderId);

            Log.Info($"Removing all devices in site {folderId}");

            // The device phase runs with CancellationToken.None, so ct cancels only the agent
            // phase. Both phases are awaited in turn, and the agent phase runs even when the
            // device phase failed.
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

        private async Task<bool> RemoveAllDevicesAsync(string folderId)
        {
            // Besides listing, this call fills DevicesService's serial-number map, which the
            // RemoveDeviceAsync calls made below rely on to find each device id.
            var allDevices = await norraRiaDevicesService.GetDevicesAsync(folderId, CancellationToken.None);

            if (allDevices == null)
            {
                // A failed listing counts as a failure, so the caller can tell it from an empty
                // folder.
                return false;
            }

            // ToList starts every removal before Task.WhenAll awaits them together. An empty
            // folder yields true, since All over no results is true.
            var removeResults = await Task.WhenAll(allDevices.Select(device => RemoveDeviceAndAgentAsync(device, CancellationToken.None)).ToList());
            return removeResults.All(r => r);
        }

        private async Task<bool> RemoveAllAgentsAsync(string folderId, CancellationToken ct)
        {
            // Runs after the device phase, so it picks up whatever agents the folder still lists
            // at that point.
            var agentIds = await communicationAgentService.GetAllAgentIdsInFolderAsync(folderId, ct);

            if (agentIds == null)
            {
                // As with devices, a failed agent listing counts as a failure.
                return false;
            }

            // Same pattern as the device phase: removals run concurrently, and an empty agent list
            // counts as success.
            var removeAgentResult = await Task.WhenAll(agentIds.Select(agentId => communicationAgentService.RemoveAgentAsync(agentId, ct)).ToList());
            return removeAgentResult.All(r => r);

        }

        /// <summary>
        /// Removes the device before its agent. If device removal fails, the agent is left in place
        /// and the method returns false at once.
        /// </summary>
        private async Task<bool> RemoveDeviceAndAgentAsync(
            NorraRiaDeviceInfo norraRiaDeviceInfo, CancellationToken ct)
        {
            Log.Info($"Removing device {norraRiaDeviceInfo.SerialNumber} from NorraRia.");

            var removeDeviceResult = await norraRiaDevicesService.RemoveDeviceAsync(
                norraRiaDeviceInfo.SerialNumber, ct);

            if (!removeDeviceResult)
            {
                return false;
            }

            // AgentId is the nested agent id that DevicesService copied from the device DTO.
            var removeAgentResult = await communicationAgentService.RemoveAgentAsync(norraRiaDeviceInfo.AgentId, ct);

            if (!removeAgentResult)
            {
                return false;
            }

            Log.Info($"Successfully removed device {norraRiaDeviceInfo.SerialNumber}" +
                     " from NorraRia.");

            return true;
        }
    }
}
