/*
 * Collects the site entries tied to a serial number. The list holds the non-camera device with
 * that serial, if the setting service has one, followed by every camera the camera service links
 * to it. The method returns true when at least one entry was found.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.NonCameraDevices;
using Common;
using Common.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace CameraCompanion.Devices.ProductInfo.Private
{
    internal class SiteDeviceInfoService : ISiteDeviceInfoService
    {
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly ICameraService cameraService;

        public SiteDeviceInfoService(
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            ICameraService cameraService
            )
        {
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.cameraService = cameraService;
        }
        public bool TryGetSiteDeviceInfo(string serialNumber, out IEnumerable<SiteDeviceInfo> siteDeviceInfoList)
        {
            // A null, empty or whitespace serial number is stopped by the parameter check instead
            // of yielding false.
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));

            var siteDeviceInfoListTemp = new List<SiteDeviceInfo>();

            if (nonCameraDeviceSettingService.TryGetDevice(serialNumber, out var nonCameraDevice))
            {
                siteDeviceInfoListTemp.Add(new SiteDeviceInfo(nonCameraDevice.SerialNumber, nonCameraDevice.Name, nonCameraDevice.ProductType));
            }

            foreach (var camera in cameraService.GetCamerasForDevice(serialNumber))
            {
                // Cameras are always recorded as ProductType.Camera, while the non-camera entry
                // keeps the product type stored for that device.
                siteDeviceInfoListTemp.Add(new SiteDeviceInfo(camera.SerialNumber, camera.Name, ProductType.Camera));
            }

            // The out list is assigned on every return path and is empty when nothing matched.
            siteDeviceInfoList = siteDeviceInfoListTemp;

            return siteDeviceInfoList.Any();
        }
    }
}
