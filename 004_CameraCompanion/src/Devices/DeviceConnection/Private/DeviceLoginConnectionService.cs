/*
 * Works out which devices to log in to and which connection candidates to try for each. Devices
 * come from stored cameras and stored non-camera devices, each tagged with the API used to log in.
 * GetConnections returns tasks per device: a local connection for every known device, plus
 * internet-site connections for cameras when HTTP is in use. TryGetPreviousDeviceConnection
 * rebuilds a stored device's last connection through the factory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Sites;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Sites.InternetSites.Models;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using Axis.Core.Contracts;
using Common.Extensions;

namespace CameraCompanion.Devices.DeviceConnection.Private
{
    internal class DeviceLoginConnectionService : IDeviceLoginConnectionService
    {
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly ISiteService siteService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly IInternetSiteSettingService internetSiteSettingService;
        private readonly IInternetSiteConnectionService internetSiteConnectionService;
        private readonly IExternalDeviceConfigurationHelper externalDeviceConfigurationHelper;
        private readonly IDeviceConnectionFactory deviceConnectionFactory;
        private readonly INonCameraDeviceSettingService nonCameraDeviceSettingService;
        private readonly IUseHttpSetting useHttpSetting;

        public DeviceLoginConnectionService(
            ICameraListSettingService cameraListSettingService,
            ISiteService siteService,
            ITokenCredentialsService tokenCredentialsService,
            IInternetSiteSettingService internetSiteSettingService,
            IInternetSiteConnectionService internetSiteConnectionService,
            IExternalDeviceConfigurationHelper externalDeviceConfigurationHelper,
            IDeviceConnectionFactory deviceConnectionFactory,
            INonCameraDeviceSettingService nonCameraDeviceSettingService,
            IUseHttpSetting useHttpSetting)
        {
            this.cameraListSettingService = cameraListSettingService;
            this.siteService = siteService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.internetSiteSettingService = internetSiteSettingService;
            this.internetSiteConnectionService = internetSiteConnectionService;
            this.externalDeviceConfigurationHelper = externalDeviceConfigurationHelper;
            this.deviceConnectionFactory = deviceConnectionFactory;
            this.nonCameraDeviceSettingService = nonCameraDeviceSettingService;
            this.useHttpSetting = useHttpSetting;
        }

        public IEnumerable<LogInDevice> GetDevices()
        {
            // The iterator runs lazily; cameras with the same serial are reduced to the first one,
            // and external device info is attached only when it parses from the camera links.
            foreach (StoredCamera camera in cameraListSettingService.Cameras.DistinctBy(c => c.SerialNumber))
            {
                bool externalDeviceInfoExists = externalDeviceConfigurationHelper.TryParseExternalDeviceInfo(camera.CameraLinks, out var externalDeviceInfo);
                yield return new(camera.SerialNumber, LogInApi.CameraParametersCgi, externalDeviceInfoExists ? externalDeviceInfo : null);
            }

            foreach (var nvrDevice in nonCameraDeviceSettingService.GetDevices())
            {
                // A non-camera device with a product type outside the mapped ones throws during
                // enumeration, not when GetDevices is called.
                var logInApi = GetLogInApiForProductType(nvrDevice.ProductType);
                yield return new LogInDevice(nvrDevice.SerialNumber, logInApi, null);
            }
        }


        public LogInDevice GetDevice(string serialNumber)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            
            // Cameras are checked before non-camera devices, so a serial in both lists resolves as
            // a camera.
            if (cameraListSettingService.TryGetCamera(serialNumber, out var camera))
            {
                bool externalDeviceInfoExists = externalDeviceConfigurationHelper.TryParseExternalDeviceInfo(camera.CameraLinks, out var externalDeviceInfo);
                return new(
                    camera.SerialNumber,
                    LogInApi.CameraParametersCgi,
                    externalDeviceInfoExists ? externalDeviceInfo : null);
            }

            if (nonCameraDeviceSettingService.TryGetDevice(serialNumber, out var nvrDevice))
            {
                // Here any stored non-camera device is given the NVR firmware API without looking
                // at its product type.
                return new(nvrDevice.SerialNumber, LogInApi.NvrFirmwareApi, null);
            }

            throw Asserter.FailException($"LoginDevice for {serialNumber} is missing.");
        }

        public IEnumerable<Task<LogInConnectionInfo>> GetConnections(LogInDevice logInDevice, CancellationToken ct)
        {
            Parameter.RequiresNotNull(logInDevice, nameof(logInDevice));

            // Each supported API routes to its own builder; any other value throws
            // ArgumentOutOfRangeException.
            return logInDevice.LogInApi switch
            {
                LogInApi.CameraParametersCgi => GetCameraConnections(logInDevice, ct),
                LogInApi.NvrFirmwareApi => GetNvrConnections(logInDevice),
                _ => throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, nameof(LogInApi), Array.Empty<object>()))
            };
        }

        public bool TryGetPreviousDeviceConnection(string serialNumber, out DeviceConnectionInfo connection)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, nameof(serialNumber));
            
            if (cameraListSettingService.TryGetCamera(serialNumber, out var camera))
            {
                connection = deviceConnectionFactory.CreateDeviceConnection(camera);
                return true;
            }
            
            if (nonCameraDeviceSettingService.TryGetDevice(serialNumber, out var nonCameraDevice))
            {
                connection = deviceConnectionFactory.CreateDeviceConnection(nonCameraDevice);
                return true;
            }

            // On false the out connection is null.
            connection = null;
            return false;
        }

        /// <summary>
        /// Unknown, camera and door-station types log in through the camera parameters API and
        /// PritaRo through the NVR firmware API.
        /// </summary>
        private static LogInApi GetLogInApiForProductType(ProductInfo.ProductType productType) => productType switch
        {
            ProductInfo.ProductType.Unknown or ProductInfo.ProductType.Camera or ProductInfo.ProductType.DoorStation
                => LogInApi.CameraParametersCgi,
            ProductInfo.ProductType.PritaRo => LogInApi.NvrFirmwareApi,
            _ => throw new ArgumentOutOfRangeException(nameof(productType))
        };

        private IEnumerable<Task<LogInConnectionInfo>> GetCameraConnections(LogInDevice logInDevice, CancellationToken ct)
        {
            // A serial no longer in the camera list yields no candidates instead of an error.
            if (cameraListSettingService.TryGetCamera(logInDevice.SerialNumber, out var camera) == false)
            {
                return new List<Task<LogInConnectionInfo>>();
            }
            
            // The local connection is already completed and always comes first in the list.
            var localConnection = Task.FromResult(deviceConnectionFactory.CreateLoginConnection(camera));
            var tasks = new List<Task<LogInConnectionInfo>> {localConnection};

            // Internet connections are added when HTTPS is not configured on the camera or the
            // use-HTTP setting is on.
            if (ShouldUseHttp(camera))
            {
                tasks.AddRange(CreateInternetCameraConnection(camera, ct));
            }

            return tasks;
        }
        
        private IEnumerable<Task<LogInConnectionInfo>> GetNvrConnections(LogInDevice logInDevice)
        {
            if (nonCameraDeviceSettingService.TryGetDevice(logInDevice.SerialNumber, out var nvr) == false)
            {
                return new List<Task<LogInConnectionInfo>>();
            }

            var localConnection = Task.FromResult(deviceConnectionFactory.CreateLoginConnection(nvr));
            return [localConnection];
        }

        private bool ShouldUseHttp(StoredCamera camera)
            => camera.HttpsConfiguration.IsConfigured == false || useHttpSetting.Value;

        private IEnumerable<Task<LogInConnectionInfo>> CreateInternetCameraConnection(
            StoredCamera camera,
            CancellationToken ct)
        {
            // The internet site is read only when token credentials exist and the current site is
            // an internet site; otherwise no internet candidates are produced.
            InternetSite? site = tokenCredentialsService.HasCredentials && siteService.CurrentSite.IsInternetSite
                ? internetSiteSettingService.GetInternetSite()
                : null;

            // The stored camera is matched to the site's cameras by exact serial number; with no
            // match an empty sequence is returned.
            var internetCamera = site?.Cameras.FirstOrDefault(c => c.SerialNumber == camera.SerialNumber);
            
            if (internetCamera == null)
            {
                return [];
            }
            
            return internetSiteConnectionService.GetConnections(internetCamera, ct);
        }
    }
}
