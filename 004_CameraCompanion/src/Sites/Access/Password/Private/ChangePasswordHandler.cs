/*
 * Runs the admin install and root update on one device and turns the outcome into a
 * ChangePasswordResultType instead of an exception.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix;

namespace CameraCompanion.Sites.Access.Password.Private
{
    internal class ChangePasswordHandler : IChangePasswordHandler
    {
        private readonly IDeviceUserAccountService deviceUserAccountService;

        public ChangePasswordHandler(IDeviceUserAccountService deviceUserAccountService)
        {
            this.deviceUserAccountService = deviceUserAccountService;
        }

        public async Task<ChangePasswordResultType> ChangePasswordAsync(Devices.Device device, string newPassword)
        {
            try
            {
                // Passes CancellationToken.None, so this change cannot be cancelled from here.
                await deviceUserAccountService.InstallAdminAndUpdateRootUserAsync(device, newPassword, CancellationToken.None);
            }
            catch (InvalidCredentialsException)
            {
                Log.Warn("Invalid credentials on camera {0}", device);
                return ChangePasswordResultType.InvalidCredentials;
            }
            catch (NoContactException)
            {
                Log.Warn("No contact: {0}", device);
                return ChangePasswordResultType.NoContact;
            }
            catch (VapixException)
            {
                Log.Warn("Camera error on camera {0}", device);
                return ChangePasswordResultType.CameraError;
            }
            return ChangePasswordResultType.Ok;
        }
    }
}
