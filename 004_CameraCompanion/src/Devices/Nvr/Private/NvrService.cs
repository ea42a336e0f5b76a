/*
 * Exposes the site's NVRs as Device objects. The list is built anew on each access from the
 * non-camera device settings, filtered to ProductType.PritaRo, and is empty while the site session
 * is not logged in. Lookup by serial number scans that list. A camera's NVR is found through the
 * tunnel serial number in the camera's cached connection info.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Sites;
using Common.Extensions;

namespace CameraCompanion.Devices.Nvr.Private
{
    /// <summary>
    /// Class that represents the collection of NVRs connected to the site
    /// </summary>
    internal class NvrService : INvrService
    {
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly IDeviceFactory deviceFactory;
        private readonly ISiteSession siteSession;
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;

        public NvrService(
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            IDeviceFactory deviceFactory,
            ISiteSession siteSession,
            IDeviceConnectionInfoCache deviceConnectionInfoCache)
        {
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.deviceFactory = deviceFactory;
            this.siteSession = siteSession;
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
        }

        /// <summary>
        /// Each read enumerates the settings again and creates new Device instances through the
        /// factory, so repeated lookups repeat all of that work.
        /// </summary>
        public IReadOnlyCollection<Device> Devices => EnumerateNvrDevices().ToReadOnlyList();

        public bool TryGetDevice(string serialNumber, out Device device)
        {
            // The serial numbers must match exactly, case included, and the first match wins.
            device = Devices.FirstOrDefault(d => d.SerialNumber == serialNumber);
            return device != null;
        }

        public async Task<Device> TryGetDeviceByCameraSerialNumberAsync(string cameraSerialNumber)
        {
            // Returns null when the camera's connection has no tunnel, or when the tunnel's serial
            // number is not among the current NVRs.
            var connectionInfo = await deviceConnectionInfoCache.GetAsync(cameraSerialNumber);
            if (connectionInfo.Tunnel != null && TryGetDevice(connectionInfo.Tunnel.SerialNumber, out var tunnel))
            {
                return tunnel;
            }
            return null;
        }

        private IEnumerable<Device> EnumerateNvrDevices()
        {
            // While logged out, Devices is empty, so both lookups find nothing.
            if (!siteSession.IsLoggedIn)
            {
                return Enumerable.Empty<Device>();
            }

            return nonCameraDeviceSettingService.GetDevices()
                .Where(p => p.ProductType == ProductType.PritaRo)
                .Select(ToDevice);
        }

        private Device ToDevice(NonCameraDevice nonCameraDevice)
        {
            // Only the serial number is passed to the factory, so no credentials are attached at
            // this point.
            return deviceFactory.Create(nonCameraDevice.SerialNumber);
        }
    }
}
