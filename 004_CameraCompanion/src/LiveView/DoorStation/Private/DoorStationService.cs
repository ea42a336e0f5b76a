using System;
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.LiveView.DoorStation.Private
{
    /// <summary>
    /// Service class determining whether a device is a Door Station
    /// </summary>
    internal class DoorStationService : IDoorStationService
    {
        private readonly IDeviceInfoCache deviceInfoCache;

        public DoorStationService(IDeviceInfoCache deviceInfoCache)
        {
            this.deviceInfoCache = deviceInfoCache;
        }

        /// <summary>
        /// Check whether a device is a Door Station which identifies itself as
        /// ProductType.DoorStation.
        /// </summary>
        /// <param name="device">Device to check</param>
        /// <returns>True if device is a Door Station</returns>
        public async Task<bool> IsDoorStationAsync(Device device)
        {
            // Only CameraRemovedException and VapixException are caught here; any other failure
            // from the cache still reaches the caller.
            try
            {
                var deviceInfo = await this.deviceInfoCache.GetDeviceInfoAsync(device);

                if (deviceInfo.ProductType == ProductType.DoorStation)
                {
                    return true;
                }
            }
            catch (CameraRemovedException ex)
            {
                // A missing or unreachable device is reported as "not a door station" rather than
                // as an error, so callers only ever see false.
                Log.Warn($"Device {device} could not be found", ex);
            }
            catch (VapixException ex)
            {
                Log.Warn($"Failed to communicate with {device}", ex);
            }

            return false;
        }
    }
}
