/*
 * Converts between the runtime Camera model and its persisted StoredCamera form. Composing
 * attaches the current user's network credentials, so credentials never come from stored data.
 * Decomposing adds an address, an HTTP port, an HTTPS configuration and an optional external
 * device link, all taken from device connection info. Plain cameras look that info up
 * asynchronously in the connection cache, while addable cameras carry it with them and may keep
 * the local address they had in their original site.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Sites.InternetSites.Models;

namespace CameraCompanion.Cameras.Private
{
    internal class CameraListComposer : ICameraListComposer
    {
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly INetworkCredentialsService networkCredentialsService;
        private readonly IExternalDeviceConfigurationHelper externalDeviceConfigurationHelper;

        public CameraListComposer(
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            INetworkCredentialsService networkCredentialsService,
            IExternalDeviceConfigurationHelper externalDeviceConfigurationHelper)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.networkCredentialsService = networkCredentialsService;
            this.externalDeviceConfigurationHelper = externalDeviceConfigurationHelper;
        }

        public IList<Camera> ComposeCameraList(IEnumerable<StoredCamera> rawCameras)
        {
            return rawCameras.Select(ComposeCamera).ToList();
        }

        public IList<Task<StoredCamera>> DecomposeCameraList(IEnumerable<Camera> cameras)
        {
            // ToList starts one task per camera, and the lookups begin without waiting for one
            // another. The caller must await every returned task to get the stored cameras.
            return cameras.Select(DecomposeCameraAsync).ToList();
        }

        public IList<StoredCamera> DecomposeCameraList(IEnumerable<AddableCamera> cameras)
        {
            return cameras.Select(DecomposeCamera).ToList();
        }

        public Camera ComposeCamera(StoredCamera rawCamera)
        {
            // Credentials are fetched on each call, so cameras composed at different times carry
            // whatever the credentials service returns at that moment.
            return new Camera(
                rawCamera.Id,
                rawCamera.Name,
                rawCamera.SerialNumber,
                this.networkCredentialsService.GetCurrentUserCredentials(),
                rawCamera.VideoSourceIndex
                );
        }

        private async Task<StoredCamera> DecomposeCameraAsync(Camera camera)
        {
            var connectionInfo = await this.deviceConnectionInfoCache.GetAsync(camera.SerialNumber);
            return this.CreateStoredCamera(camera, connectionInfo);
        }

        private StoredCamera DecomposeCamera(AddableCamera camera)
        {
            // A non-empty original-site local address wins. For example, a
            // LocalAddressInOriginalSite that is null or empty falls back to
            // ConnectionInfo.Address.
            var address = string.IsNullOrEmpty(camera.LocalAddressInOriginalSite) ? camera.ConnectionInfo.Address : camera.LocalAddressInOriginalSite;
            return this.CreateStoredCamera(camera, camera.ConnectionInfo, address);
        }

        /// <summary>
        /// A null address, which the cache path always passes, falls back to the connection info's
        /// own address.
        /// </summary>
        private StoredCamera CreateStoredCamera(Camera camera, DeviceConnectionInfo deviceConnectionInfo, string address = null)
        {
            List<CameraLink> links;
            // The link list holds at most one entry: the external device link when the helper can
            // create one. Otherwise it is an empty list, not null.
            if (this.externalDeviceConfigurationHelper.TryCreateDeviceLink(deviceConnectionInfo.ExternalDeviceInfo, out var deviceLink))
            {
                links = new List<CameraLink>() { deviceLink };
            }
            else
            {
                links = new List<CameraLink>();
            }

            return new StoredCamera(camera,
                address ?? deviceConnectionInfo.Address,
                deviceConnectionInfo.SecurityModeInfo.HttpPort,
                new HttpsConfiguration(deviceConnectionInfo.SecurityModeInfo),
                links
                );
        }
    }
}
