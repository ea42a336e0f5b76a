/*
 * Reads the one-time-setup parameter from a device to tell whether the ACAP is waiting to be
 * configured. Only the string "0" counts as waiting or ready. IsAcapWaitingToBeConfiguredAsync
 * reads the parameter once. IsAcapReadyForOneTimeSetupAsync polls the private overload at the
 * provider's interval until "0" appears, the provider's timeout elapses, the caller cancels, or a
 * Vapix error occurs.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Vapix;
    using Axis.Vapix.Parameters;
    using CameraCompanion.Devices;
    using CameraCompanion.RemoteAccess.Installation.Private.Net;
    using CameraCompanion.Wrappers.Vapix.Param;
    using System.Collections.Generic;

    internal class OnetimeSetupStatusService : IOnetimeSetupStatusService
    {
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly ISetupReadyTimeoutProvider setupReadyTimeoutProvider;
        /// <summary>
        /// Serves as both the requested parameter name and the key looked up in the returned
        /// dictionary.
        /// </summary>
        private readonly string oneTimeSetupParameter = RemoteAccess.OneTimeSetup;

        public OnetimeSetupStatusService(IParamClientWrapper paramClientWrapper, ISetupReadyTimeoutProvider setupReadyTimeoutProvider)
        {
            this.paramClientWrapper = paramClientWrapper;
            this.setupReadyTimeoutProvider = setupReadyTimeoutProvider;
        }

        public async Task<bool> IsAcapWaitingToBeConfiguredAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var dictionary = await this.paramClientWrapper.GetParametersAsync(device, new[] { this.oneTimeSetupParameter }, ct);
            var value = dictionary[this.oneTimeSetupParameter];
            // A null value, or any value other than "0", gives false.
            return value != null && value.Equals("0");
        }

        public async Task<bool> IsAcapReadyForOneTimeSetupAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var requestParameters = new[] { this.oneTimeSetupParameter };
            // The timeout source and the caller's token are linked, so either one cancels the
            // delay and the parameter read.
            using (var cts = new CancellationTokenSource(this.setupReadyTimeoutProvider.Timeout))
            using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cts.Token, ct))
            {
                while (!linkedCts.IsCancellationRequested)
                {
                    try
                    {
                        // Each pass waits one polling interval before reading. With a 2 s interval
                        // and a 10 s timeout, that allows roughly five reads, fewer if the reads
                        // themselves take time.
                        if (await this.IsAcapReadyForOneTimeSetupAsync(device, requestParameters, linkedCts.Token))
                        {
                            return true;
                        }
                    }
                    catch (VapixException ex)
                    {
                        // A single VapixException ends polling with false instead of retrying.
                        Log.Warn("Failed to receive whether one time setup is ready to be configured: {0}. {1}", device, ex);
                        return false;
                    }
                    catch (OperationCanceledException ex)
                    {
                        // Task.Delay reports cancellation as TaskCanceledException, which derives
                        // from OperationCanceledException. A timeout therefore usually ends here
                        // rather than through the loop condition.
                        Log.Warn("Failed to get the one time setup parameter, timeout exceeded or operation canceled when getting parameter from: {0}. {1}", device, ex);
                        return false;
                    }
                }
            }

            // Reached when cancellation is observed between passes, before the next delay starts.
            return false;
        }

        private async Task<bool> IsAcapReadyForOneTimeSetupAsync(Device device, IList<string> requestParameters, CancellationToken ct)
        {
            await Task.Delay(this.setupReadyTimeoutProvider.PollingInterval, ct);
            var dictionary = await this.paramClientWrapper.GetParametersAsync(device, requestParameters, ct);
            var value = dictionary[this.oneTimeSetupParameter];
            return value != null && value.Equals("0");
        }
    }
}
