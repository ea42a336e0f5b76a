/*
 * Removes a camera's device from NorraRia and then removes the communication agent that served it,
 * reporting overall success as a bool.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using CameraCompanion.NorraRia.Devices;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration;

namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    internal class NorraRiaCameraRemover : INorraRiaCameraRemover
    {
        private readonly IDevicesService norraRiaDevicesService;
        private readonly ICommunicationAgentService communicationAgentService;
        public NorraRiaCameraRemover(
            IDevicesService norraRiaDevicesService,
            ICommunicationAgentService communicationAgentService)
        {
            this.norraRiaDevicesService = norraRiaDevicesService;
            this.communicationAgentService = communicationAgentService;
        }

        public async Task<bool> RemoveAsync(Camera cameraToRemove, CancellationToken ct)
        {
            Log.Info($"Removing device {cameraToRemove} from NorraRia.");

            // Looked up first because the last step needs its AgentId; an unknown serial number
            // ends with false and nothing removed.
            NorraRiaDeviceInfo device = await norraRiaDevicesService.GetDeviceAsync(cameraToRemove.SerialNumber, ct);
            if (device == null)
            {
                return false;
            }
            bool isRemoved = await norraRiaDevicesService.RemoveDeviceAsync(cameraToRemove.SerialNumber, ct);
            if (!isRemoved)
            {
                return false;
            }
            // Each step returns false as soon as it fails, without undoing earlier ones, so false
            // here means the device removal already succeeded but the agent removal did not.
            if (!await communicationAgentService.RemoveAgentAsync(device.AgentId, ct))
            {
                return false;
            }
            Log.Info($"Successfully removed device {cameraToRemove} from NorraRia.");
            return true;
        }
    }
}
