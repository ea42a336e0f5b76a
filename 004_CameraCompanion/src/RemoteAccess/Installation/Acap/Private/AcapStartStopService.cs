/*
 * Starts and stops the ACAP named "RemoteAccess" on a device through the application client, and
 * reduces each outcome to an AcapStatus. Both methods first convert the Device to a VAPIX device
 * and then map the control result. No contact and bad credentials get their own statuses; protocol
 * exceptions and unmapped results become Error.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Applications;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    internal class AcapStartStopService : IAcapStartStopService
    {
        private readonly IApplicationClient applicationClient;
        private readonly IToVapixDeviceConverter cameraConverter;

        public AcapStartStopService(IApplicationClient applicationClient,
                                    IToVapixDeviceConverter cameraConverter)
        {
            this.applicationClient = applicationClient;
            this.cameraConverter = cameraConverter;
        }

        /// <summary>
        /// Maps OkWasAlreadyStarted to Running, OkWasStopped to Stopped and every other result to
        /// Error. AcapStatusService uses this to probe devices that cannot list applications, and
        /// on Stopped it calls StopAsync.
        /// </summary>
        public async Task<AcapStatus> StartAsync(Device device,
                                                 CancellationToken ct)
        {
            try
            {
                // The conversion is awaited inside the try, so a caught exception type it raises
                // is mapped the same way as one from the start call. OperationCanceledException is
                // not caught and propagates to the caller.
                var result = await applicationClient.StartApplicationAsync(
                    await cameraConverter.ToVapixDeviceAsync(device),
                    "RemoteAccess",
                    ct);

                switch (result)
                {
                    case ApplicationControlResult.OkWasAlreadyStarted:
                        return AcapStatus.Running;

                    case ApplicationControlResult.OkWasStopped:
                        return AcapStatus.Stopped;

                    default:
                        return AcapStatus.Error;
                }
            }
            catch (NoContactException noContactException)
            {
                Log.Warn($"Could not contact device. Failed to start the Remote Access ACAP: {noContactException}");
                return AcapStatus.NoContact;
            }
            catch (InvalidCredentialsException invalidCredentialsException)
            {
                Log.Warn($"Failed to start the Remote Access ACAP: {invalidCredentialsException}");
                return AcapStatus.InvalidCredentials;
            }
            catch (VapixProtocolException vapixProtocolException)
            {
                Log.Warn($"Failed to start the Remote Access ACAP: {vapixProtocolException}");
                return AcapStatus.Error;
            }
        }

        /// <summary>
        /// Only OkWasStopped gives Stopped; every other control result gives Error.
        /// </summary>
        public async Task<AcapStatus> StopAsync(Device device,
                                                CancellationToken ct)
        {
            try
            {
                var result = await applicationClient.StopApplicationAsync(
                    await cameraConverter.ToVapixDeviceAsync(device),
                    "RemoteAccess",
                    ct);

                switch (result)
                {
                    case ApplicationControlResult.OkWasStopped:
                        return AcapStatus.Stopped;

                    default:
                        return AcapStatus.Error;
                }
            }
            catch (NoContactException noContactException)
            {
                Log.Warn($"Could not contact device. Failed to stop the Remote Access ACAP: {noContactException}");
                return AcapStatus.NoContact;
            }
            catch (InvalidCredentialsException invalidCredentialsException)
            {
                Log.Warn($"Failed to stop the Remote Access ACAP: {invalidCredentialsException}");
                return AcapStatus.InvalidCredentials;
            }
            catch (VapixProtocolException vapixProtocolException)
            {
                Log.Warn($"Failed to stop the Remote Access ACAP: {vapixProtocolException}");
                return AcapStatus.Error;
            }
        }
    }
}
