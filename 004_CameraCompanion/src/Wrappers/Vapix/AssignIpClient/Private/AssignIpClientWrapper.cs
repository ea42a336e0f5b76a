/*
 * Applies IP settings to a companion Device through a VAPIX assign IP client, either switching the
 * device to DHCP or setting a static address, mask and gateway. Each method checks its arguments
 * and writes an info log entry naming the device. It then converts the Device to a VAPIX device
 * and awaits the client call.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.AssignIP;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Wrappers.Vapix.AssignIpClient.Private
{
    internal class AssignIpClientWrapper : IAssignIpClientWrapper
    {
        private readonly IAssignIPClient assignIpClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public AssignIpClientWrapper(IAssignIPClient assignIpClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.assignIpClient = assignIpClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task EnableDhcpAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            // The log entry is written before the conversion, so it appears even when the
            // conversion or the client call fails afterwards.
            Log.Info($"Enabling DHCP for {device}.");
            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await assignIpClient.EnableDhcpAsync(vapixDevice, ct);
        }

        public async Task SetStaticIpAsync(
            Device device,
            string address,
            string subnetMask,
            string defaultRouter,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(address);
            Parameter.RequiresNotNull(subnetMask);
            Parameter.RequiresNotNull(defaultRouter);

            // The three address strings are only checked for null. Their format is not validated
            // here, and they reach the client as given.
            Log.Info($"Assigning static ip to {device}. " + "Ip: " + address + ", Mask: " + subnetMask + ", Gateway: " + defaultRouter + ".");
            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await assignIpClient.SetStaticIpAsync(vapixDevice, address, subnetMask, defaultRouter, ct);
        }
    }
}
