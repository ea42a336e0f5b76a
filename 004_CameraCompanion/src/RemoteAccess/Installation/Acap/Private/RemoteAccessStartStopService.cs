/*
 * Starts and stops the Remote Access ACAP by name through the application client wrapper and turns
 * each outcome into a RemoteAccessStatus. Both methods map NoContactException,
 * InvalidCredentialsException and VapixProtocolException to NoContact, InvalidCredentials and
 * Error. Other exception types propagate to the caller.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Logging;
    using CameraCompanion.Devices;
    using CameraCompanion.Wrappers.Vapix.Application;
    using Axis.Vapix;
    using Axis.Vapix.Applications;

    internal class RemoteAccessStartStopService : IRemoteAccessStartStopService
    {
        private readonly IApplicationClientWrapper applicationClientWrapper;

        public RemoteAccessStartStopService(IApplicationClientWrapper applicationClientWrapper) 
        {
            this.applicationClientWrapper = applicationClientWrapper;
        }

        public async Task<RemoteAccessStatus> StartAsync(Device device, CancellationToken ct)
        {
            try
            {
                var result = await this.applicationClientWrapper.StartApplicationAsync(device, "RemoteAccess", ct);
                // A Failure from starting is reported as Running, the same reading the status
                // probe uses. Success also gives Running, and any other result gives Error.
                if (result == ApplicationControlResult.Failure)
                {
                    return RemoteAccessStatus.Running;
                }

                return result == ApplicationControlResult.Success ? RemoteAccessStatus.Running : RemoteAccessStatus.Error;
            }
            catch (NoContactException e)
            {
                Log.Warn($"Could not contact device. Failed to start the Remote Access ACAP: {e}");
                return RemoteAccessStatus.NoContact;
            }
            catch (InvalidCredentialsException e)
            {
                Log.Warn($"Failed to start the Remote Access ACAP: {e}");
                return RemoteAccessStatus.InvalidCredentials;
            }
            catch (VapixProtocolException e)
            {
                Log.Warn($"Failed to start the Remote Access ACAP: {e}");
                return RemoteAccessStatus.Error;
            }
        }

        public async Task<RemoteAccessStatus> StopAsync(Device device, CancellationToken ct)
        {
            try
            {
                var result = await this.applicationClientWrapper.StopApplicationAsync(device, "RemoteAccess", ct);

                // Only Success counts as Stopped. Unlike StartAsync, a Failure result here is
                // reported as Error.
                return result == ApplicationControlResult.Success ? RemoteAccessStatus.Stopped : RemoteAccessStatus.Error;
            }
            catch (NoContactException e)
            {
                Log.Warn($"Could not contact device. Failed to stop the Remote Access ACAP: {e}");
                return RemoteAccessStatus.NoContact;
            }
            catch (InvalidCredentialsException e)
            {
                Log.Warn($"Failed to stop the Remote Access ACAP: {e}");
                return RemoteAccessStatus.InvalidCredentials;
            }
            catch (VapixProtocolException e)
            {
                Log.Warn($"Failed to stop the Remote Access ACAP: {e}");
                return RemoteAccessStatus.Error;
            }
        }
    }
}
