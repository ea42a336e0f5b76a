/*
 * Merges cameras and non-camera devices into one view keyed by serial number. It lists every
 * serial number in the site, tests membership, and maps serial numbers to display names from both
 * sources.
 */
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.NonCameraDevices;
namespace CameraCompanion.Devices.Private
{
    internal class DeviceService : IDeviceService
    {
        private readonly ICameraService cameraService;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;

        public DeviceService(ICameraService cameraService,
                             INonCameraDeviceSettingService nonCameraDeviceSettingService)
        {
            this.cameraService = cameraService;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
        }

        public IEnumerable<string> GetSerialNumbers()
        {
            // Distinct makes a serial number known to both services appear once. The query is
            // deferred, so each enumeration reads both services again.
            return cameraService.Devices.Select(d => d.SerialNumber)
                                        .Concat(nonCameraDeviceSettingService.GetDevices().Select(d => d.SerialNumber))
                                        .Distinct();
        }

        public bool IsInSite(string serialNumber)
        {
            // Rebuilds the full list on each call and compares with ordinal, case-sensitive
            // equality.
            return GetSerialNumbers().Any(s => s == serialNumber);
        }

        /// <summary>
        /// This is an iterator, so the null check runs only when enumeration starts, not at the
        /// call. One serial number can yield several camera names and also a non-camera name.
        /// Unknown serial numbers yield nothing, and a repeated input yields its names again.
        /// </summary>
        public IEnumerable<string> GetNamesForDevices(IEnumerable<string> serialNumbers)
        {
            serialNumbers.RequiresNotNull();

            foreach (string serialNumber in serialNumbers)
            {
                var result = cameraService.GetCamerasForDevice(serialNumber);
                if (result.Any())
                {
                    foreach (var camera in result)
                    {
                        yield return camera.Name;
                    }
                }

                if (nonCameraDeviceSettingService.TryGetDevice(serialNumber, out var nonCameraDevice))
                {
                    yield return nonCameraDevice.Name;
                }
            }
        }
    }
}
