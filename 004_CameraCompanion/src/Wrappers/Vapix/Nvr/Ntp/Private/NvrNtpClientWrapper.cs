/*
 * Reads and sets the NTP server address of an NVR. Each method checks its arguments, converts the
 * application's Device into a VapixDevice, and forwards the call to the NTP client through
 * NvrClientCallsWrapper.AwaitNvrRequestAsync.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Nvr.Ntp;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Ntp.Private
{
    class NvrNtpClientWrapper : INvrNtpClientWrapper
    {
        private readonly INtpClient ntpClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrNtpClientWrapper(INtpClient ntpClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.ntpClient = ntpClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task SetNtpServerAsync(CameraCompanion.Devices.Device device, string ntpAddress, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            // The address is only checked for null; an empty or malformed string is passed to the
            // client as given.
            Parameter.RequiresNotNull(ntpAddress);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // The awaited task yields no value, so completing without an exception is the only
            // outcome the caller sees.
            await NvrClientCallsWrapper.AwaitNvrRequestAsync(ntpClient.SetNtpServerAsync(vapixDevice, ntpAddress, ct));
        }

        public async Task<string> GetNtpServerAsync(CameraCompanion.Devices.Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(ntpClient.GetNtpServerAsync(vapixDevice, ct));
        }
    }
}
