/*
 * Collects the current site's devices and writes them to a file through the site file writer. If
 * an internet site is configured, its cameras and non-camera devices are the source. Otherwise the
 * locally stored camera list and the non-camera device settings are used. Cameras become
 * ExportCamera records and non-camera devices become PritaRo ExportDevice records.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Sites.InternetSites.Models;
using Common.FileSystem;

namespace CameraCompanion.Sites.Export.Private
{
    internal class SiteExportService : ISiteExportService
    {
        private readonly ISiteFileWriter siteFileWriter;
        private readonly IInternetSiteSettingService internetSiteSettingService;
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly IFileSystemOperations fileSystemOperations;

        public SiteExportService(ISiteFileWriter siteFileWriter, IInternetSiteSettingService internetSiteSettingService,
            ICameraListSettingService cameraListSettingService, INonCameraDeviceSettingService nonCameraDeviceSettingService, 
            IFileSystemOperations fileSystemOperations)
        {
            this.siteFileWriter = siteFileWriter;
            this.internetSiteSettingService = internetSiteSettingService;
            this.cameraListSettingService = cameraListSettingService;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.fileSystemOperations = fileSystemOperations;
        }

        public async Task ExportSiteToFileAsync(string path)
        {
            Parameter.RequiresNotNullOrWhiteSpace(path, "path");
            Log.Info($"Writing export site file: {path}");
            // FileMode.Create creates the file or truncates an existing one, and this happens
            // before the device list is built. The await sits inside the using block, so the
            // stream is disposed only after the write finishes.
            using (var fileStream = fileSystemOperations.OpenFile(path, FileMode.Create))
            {
                await siteFileWriter.WriteFileAsync(GetExportCamerasAndRecorders(), fileStream);
            }            
        }

        private IEnumerable<ExportDevice> GetExportCamerasAndRecorders()
        {
            // Building a List makes every conversion, with its log line and constructor checks,
            // run here rather than during writing. Cameras always come before non-camera devices.
            var exportDevices = new List<ExportDevice>();
            var internetSite = internetSiteSettingService.GetInternetSite();
            // The two sources are never mixed: when an internet site exists, the local camera and
            // device settings are ignored.
            if (internetSite == null)
            {
                exportDevices.AddRange(cameraListSettingService.Cameras.Select(ConvertFromStoredCamera));
                exportDevices.AddRange(nonCameraDeviceSettingService.GetDevices().Select(ConvertFromNonCameraDevice));
            }
            else
            {
                exportDevices.AddRange(internetSite.Cameras.Select(ConvertFromInternetCamera));
                exportDevices.AddRange(internetSite.NonCameraDevices.Select(ConvertFromNonCameraDevice));
            }
            return exportDevices;
        }

        private static ExportCamera ConvertFromInternetCamera(InternetCamera camera)
        {
            Log.Info($"ControlEvent - Converting InternetCamera {camera.SerialNumber} to ExportCamera");
            // External access needs both a non-blank host name and an external port. Example: host
            // name H with external port 8443 exports H:8443, but a blank host name falls back to
            // the manual address and port even when ExternalPort is set.
            var externalAccessAvailable = !string.IsNullOrWhiteSpace(camera.HostName) && camera.ExternalPort.HasValue;
            // Only the first camera link's serial number is exported. With no links, the
            // placeholder text is written instead, and the product type is fixed to Camera.
            return new ExportCamera(
                externalAccessAvailable ? camera.HostName : camera.ManualAddress,
                externalAccessAvailable ? camera.ExternalPort.Value : camera.ManualPort,
                camera.SerialNumber,
                camera.Name,
                camera.VideoSource,
                camera.CameraLinks.Any() ? camera.CameraLinks.First().SerialNumber : ExportSiteFileConstants.NoRvpLinkForCamera,
                ProductType.Camera);
        }

        private static ExportCamera ConvertFromStoredCamera(StoredCamera storedCamera)
        {
            Log.Info($"ControlEvent - Converting StoredCamera {storedCamera.SerialNumber} to ExportCamera");
            // Stored cameras export their saved address and port directly, using the same
            // first-link rule for the RVP serial.
            return new ExportCamera(
                storedCamera.Address,
                storedCamera.Port,
                storedCamera.SerialNumber,
                storedCamera.Name,
                storedCamera.VideoSourceIndex,
                storedCamera.CameraLinks.Any() ? storedCamera.CameraLinks.First().SerialNumber : ExportSiteFileConstants.NoRvpLinkForCamera,
                ProductType.Camera);
        }

        private static ExportDevice ConvertFromNonCameraDevice(NonCameraDevices.NonCameraDevice nonCameraDevice)
        {
            Log.Info($"ControlEvent - Converting NonCameraDevice {nonCameraDevice.SerialNumber} to ExportDevice");
            // Each non-camera device is exported as PritaRo, which yields a Recorder line, using
            // its HTTP port.
            return new ExportDevice(
                nonCameraDevice.Address,
                nonCameraDevice.HttpPort,
                nonCameraDevice.SerialNumber,
                nonCameraDevice.Name,
                ProductType.PritaRo);
        }

    }
}
