/*
 * Installs the admin user on a camera during setup. It converts the camera to a VAPIX device and
 * hands that device and the password to the admin-user service. A VapixException from that call is
 * logged and rethrown as CameraInstallException, with the original kept as inner exception. Other
 * exceptions pass through unchanged.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Sites.Access;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal class UserInstallation : IUserInstallation
    {
        private readonly IChangeAdminUserService changeAdminUserService;
        private readonly ICameraConverter cameraConverter;

        public UserInstallation(IChangeAdminUserService changeAdminUserService, ICameraConverter cameraConverter)
        {
            this.changeAdminUserService = changeAdminUserService;
            this.cameraConverter = cameraConverter;
        }

        public async Task InstallAdminAsync(InstallCamera camera, string password)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNullOrWhiteSpace(password);

            // The conversion happens outside the try, so a failure here is not turned into
            // CameraInstallException.
            var device = cameraConverter.ToVapixDevice(camera);
            try
            {
                Log.Info("Installing admin user on camera: {0}", device);
                // CancellationToken.None means this install cannot be cancelled once started.
                await changeAdminUserService.InstallAdminUserAsync(device, password, CancellationToken.None);
                Log.Info("Admin user installed on camera {0}", device);
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to list all users on the camera, error: {0}", e);
                throw new CameraInstallException("Failed to add user", e);
            }
        }
    }
}
