/*
 * Creates the admin account and updates the root user on a camera that is being installed. The
 * camera is converted to a device and passed to IDeviceUserAccountService with a non-cancellable
 * token. A VapixException is logged and rethrown as CameraInstallException with status
 * UserInstallationError, with the original kept as the inner exception. Other exception types pass
 * through unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Sites.Access;

namespace CameraCompanion.SetupWizard.InstallCameras.Private.UserAccount
{
    partial class UserInstallation : IUserInstallation
    {
        readonly IDeviceUserAccountService deviceUserAccountService;

        public UserInstallation(IDeviceUserAccountService deviceUserAccountService)
        {
            this.deviceUserAccountService = deviceUserAccountService;
        }

        public async Task InstallAdminAndUpdateRootUserAsync(InstallCamera camera, string password)
        {
            Parameter.RequiresNotNull(camera);
            // Both argument checks run before ToDevice, so invalid input fails before any device
            // is contacted.
            Parameter.RequiresNotNullOrWhiteSpace(password);

            var device = camera.ToDevice();

            try
            {
                await deviceUserAccountService.InstallAdminAndUpdateRootUserAsync(device, password, CancellationToken.None);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to create or update users on: {device}, error: {e}");
                throw new CameraInstallException("Failed to create or update users on", CameraInstallStatus.UserInstallationError, e);
            }
        }
    }
}
