/*
 * Turns a setup-wizard camera into an AddableCamera. It looks up the device's connection info in a
 * shared cache by serial number, then passes that info and the site credentials to the camera's
 * own ToAddableCamera method.
 */
namespace CameraCompanion.Cameras
{
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.SetupWizard;

    public class AddableCameraConverter : IAddableCameraConverter
    {
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;

        public AddableCameraConverter(IDeviceConnectionInfoCache deviceConnectionInfoCache)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
        }

        public async Task<AddableCamera> ConvertToAddableCameraAsync(WizardCamera camera, System.Net.NetworkCredential siteCredentials)
        {
            // Both arguments are checked before the awaited cache lookup, so a missing camera or
            // missing credentials never reaches the cache.
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(siteCredentials, nameof(siteCredentials));

            var deviceConnectionInfo = await this.deviceConnectionInfoCache.GetAsync(camera.SerialNumber);
            var addableCamera = camera.ToAddableCamera(siteCredentials, deviceConnectionInfo);

            return addableCamera;
        }
    }
}
