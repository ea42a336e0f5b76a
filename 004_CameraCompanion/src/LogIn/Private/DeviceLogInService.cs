/*
 * Checks a password against a device and turns the outcome, including most failures, into a
 * DeviceLogInResultBase instead of an exception. TryRemoteLogInAsync converts a LogInDevice to
 * remote connection info and hands it to TryLogInAsync. TryLogInAsync wraps TryLogInInternalAsync,
 * which maps the exceptions thrown by GetDeviceLogInResultAsync to result types.
 * GetDeviceLogInResultAsync asks the credentials verifier about each access level in turn.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Sites.Access.User;
using Common.Extensions;

namespace CameraCompanion.LogIn.Private
{
    internal class DeviceLogInService : IDeviceLogInService
    {
        private readonly IUserCredentialsVerifier userCredentialsVerifier;
        private readonly IConnectionInfoConverter connectionInfoCoverter;

        public DeviceLogInService(IUserCredentialsVerifier userCredentialsVerifier,
            IConnectionInfoConverter connectionInfoCoverter)
        {
            this.userCredentialsVerifier = userCredentialsVerifier;
            this.connectionInfoCoverter = connectionInfoCoverter;
        }

        public async Task<DeviceLogInResultBase> TryRemoteLogInAsync(LogInDevice logInDevice, string password,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(logInDevice);
            Parameter.RequiresNotNullOrWhiteSpace(password);

            Log.Info($"Remote log in started for: {logInDevice}");

            var connectionInfo = connectionInfoCoverter.ConvertToRemoteLogin(logInDevice);

            var stopWatch = Stopwatch.StartNew();

            try
            {
                var loginResult = await TryLogInAsync(connectionInfo, password, ct);

                // The elapsed time is logged only when TryLogInAsync returns normally. An
                // exception it does not catch skips this line and propagates to the caller, while
                // the finally block still stops the stopwatch.
                Log.Info($"Log in completed for: {logInDevice}\nTime: {stopWatch.Elapsed.TotalSeconds}");

                return loginResult;
            }
            finally
            {
                stopWatch.Stop();
            }
        }

        public async Task<DeviceLogInResultBase> TryLogInAsync(LogInConnectionInfo connection, string password,
            CancellationToken ct)
        {
            Parameter.RequiresNotNull(connection);
            Parameter.RequiresNotNullOrWhiteSpace(password);

            try
            {
                // WrongDeviceException is handled here rather than among the inner catches. It
                // maps to the same no-contact result as a general VAPIX failure, keyed only by
                // serial number.
                return await TryLogInInternalAsync(connection, password, ct);
            }
            catch (WrongDeviceException exception)
            {
                Log.Info("Could not log in: {0}", exception.Message);
                return new NoContactDeviceLogInResult(connection.SerialNumber);
            }
        }

        private async Task<DeviceLogInResultBase> TryLogInInternalAsync(LogInConnectionInfo connection, string password,
            CancellationToken ct)
        {
            try
            {
                return await GetDeviceLogInResultAsync(connection, password, ct);
            }
            catch (VapixException exception) when (exception.IsHttpsTrustFailureException())
            {
                Log.Info("Could not log in: {0}", exception.Message);
                Log.Warn($"An untrusted certificate was found on the device while trying to log in locally.\n" +
                         $"The device {connection.SerialNumber} will now try to log in remotely to establish a safe connection.");
                return new UntrustedDeviceLoginResult(connection.SerialNumber);
            }
            catch (VapixException exception)
            {
                Log.Info("Could not log in: {0}", exception.Message);
                return new NoContactDeviceLogInResult(connection.SerialNumber);
            }
            catch (UnknownDeviceException exception)
            {
                Log.Info("Could not log in: {0}", exception.Message);
                return new ConnectableDeviceLogInResult(connection, LogInResultForDevice.InvalidCredentials);
            }
            catch (OperationCanceledException exception)
            {
                Log.Info("Could not log in: {0}", exception.Message);
                return new CancelledDeviceLogInResult(connection.SerialNumber);
            }
            catch (NvrException exception)
            {
                Log.Info("Could not log in: {0}", exception.Message);
                // NvrException has no filtered catch, so the trust check is repeated inside the
                // body. It picks the same untrusted or no-contact result as the two VapixException
                // catches.
                if (exception.IsHttpsTrustFailureException())
                {
                    Log.Warn($"An untrusted certificate was found on the device while trying to log in locally.\n" +
                             $"The device {connection.SerialNumber} will now try to log in remotely to establish a safe connection.");
                    return new UntrustedDeviceLoginResult(connection.SerialNumber);
                }

                return new NoContactDeviceLogInResult(connection.SerialNumber);
            }
        }

        private async Task<DeviceLogInResultBase> GetDeviceLogInResultAsync(LogInConnectionInfo connection, string password, CancellationToken ct)
        {
            // Levels are tried from Administrator down to Viewer, and the first match wins. For
            // example, with an operator password the admin check returns false, the operator check
            // returns true, and the viewer check is never made.
            if (await userCredentialsVerifier.IsAdminPasswordAsync(connection, password, ct))
            {
                return new ConnectableDeviceLogInResult(connection, LogInResultForDevice.Ok, UserAccessLevel.Administrator);
            }

            if (await userCredentialsVerifier.IsOperatorPasswordAsync(connection, password, ct))
            {
                return new ConnectableDeviceLogInResult(connection, LogInResultForDevice.Ok, UserAccessLevel.Operator);
            }

            if (await userCredentialsVerifier.IsViewerPasswordAsync(connection, password, ct))
            {
                return new ConnectableDeviceLogInResult(connection, LogInResultForDevice.Ok, UserAccessLevel.Viewer);
            }
            // None of the three levels accepted the password, so the device is reachable but the
            // result carries no access level.
            return new ConnectableDeviceLogInResult(connection, LogInResultForDevice.InvalidCredentials);
        }
    }
}
