/*
 * Decides whether a device has finished ACAP one-time setup by reading a single parameter through
 * the injected parameter client. A missing value, any value other than "1", and a VapixException
 * all yield false, each with its own log line, so callers only ever get yes or no.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using CameraCompanion.Devices;
    using CameraCompanion.Wrappers.Vapix.Param;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Vapix.Parameters;

    internal class AcapConfigurationCheckService : IAcapConfigurationCheckService
    {
        private readonly IParamClientWrapper paramClientWrapper;

        public AcapConfigurationCheckService(IParamClientWrapper paramClientWrapper)
        {
            this.paramClientWrapper = paramClientWrapper;
        }

        /// <summary>
        /// Only VapixException is caught here; any other exception from the parameter request
        /// reaches the caller.
        /// </summary>
        public async Task<bool> IsAcapConfiguredAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var oneTimeSetupArgument = RemoteAccess.OneTimeSetup;
            var parameters = new[] { oneTimeSetupArgument };

            try
            {
                var response = await this.paramClientWrapper.GetParametersAsync(device, parameters, ct);
                // The response is indexed by the same parameter name that was requested, and a
                // null entry is treated as the ACAP not being installed.
                var oneTimeSetupResponse = response[oneTimeSetupArgument];

                if (oneTimeSetupResponse == null)
                {
                    Log.Info("Remote Access ACAP is not installed on {0}.", device);
                    return false;
                }

                // Only the exact string "1" counts as configured; a value such as "0" or "yes"
                // falls through to the warning and returns false.
                if (oneTimeSetupResponse.Equals("1"))
                {
                    Log.Info("Remote Access ACAP is successfully configured on {0}.", device);
                    return true;
                }

                Log.Warn("Remote Access ACAP is not configured on {0}.", device);
                return false;
            }
            catch (VapixException exception)
            {
                Log.Warn("Failed to receive whether remote access is configured from: {0}. {1}", device, exception);
                return false;
            }
        }
    }
}
