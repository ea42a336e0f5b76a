/*
 * Finds which of several candidate credentials a camera accepts, and checks whether a known
 * device's stored credentials still work. Each candidate becomes a VapixDevice, either through the
 * converter from an address and security mode or by pairing an existing VapixDevice with it
 * through With. The candidates are then tried one after another. A candidate counts as valid when
 * a read of the system serial number parameter succeeds. An InvalidCredentialsException means the
 * candidate was rejected, and any other failure propagates to the caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.SecurityMode;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.Devices.Credentials
{
    public class CredentialsVerifier : ICredentialsVerifier
    {
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public CredentialsVerifier(IParamClientWrapper paramClientWrapper, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.paramClientWrapper = paramClientWrapper;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public Task<NetworkCredential> GetCorrectAdminCredentialsAsync(string address, SecurityModeInfo securityModeInfo,
            IList<NetworkCredential> suggestedCredentials,
            CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address);
            Parameter.RequiresNotNull(securityModeInfo);
            Parameter.RequiresNotNull(suggestedCredentials);

            // The Select is lazy, so each candidate is converted only when TryFindCredentialsAsync
            // reaches it.
            var vapixDevices = suggestedCredentials.Select(credentials => toVapixDeviceConverter.ToVapixDevice(address, credentials, securityModeInfo));
            return TryFindCredentialsAsync(vapixDevices, ct);
        }

        public Task<NetworkCredential> GetCorrectAdminCredentialsAsync(VapixDevice vapixDevice, IList<NetworkCredential> suggestedCredentials, CancellationToken ct)
            => TryFindCredentialsAsync(suggestedCredentials.Select(credentials => vapixDevice.With(credentials)), ct);

        public async Task<bool> IsCredentialsValidAsync(Device device, CancellationToken ct)
        {
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            return await CheckCredentialsAsync(vapixDevice, ct);
        }

        /// <summary>
        /// Stops at the first accepted credential, so list order sets the priority and later
        /// candidates are never sent. With an empty list no request is made, and the exception is
        /// thrown at once with a blank address and port in its message.
        /// </summary>
        private async Task<NetworkCredential> TryFindCredentialsAsync(IEnumerable<VapixDevice> vapixDevices, CancellationToken ct)
        {
            foreach (var vapixDevice in vapixDevices)
            {
                var isCredentialsValid = await CheckCredentialsAsync(vapixDevice, ct);
                if (isCredentialsValid)
                {
                    return vapixDevice.Credentials;
                }
            }

            throw new InvalidCredentialsException($"None of the suggested credentials were valid for {vapixDevices.FirstOrDefault()?.Address}:{vapixDevices.FirstOrDefault()?.Port}");
        }

        private async Task<bool> CheckCredentialsAsync(VapixDevice vapixDevice, CancellationToken ct)
        {
            try
            {
                // Only whether the call succeeds matters; the returned parameter values are
                // discarded.
                await paramClientWrapper.GetParametersAsync(vapixDevice, new[] {Axis.Vapix.Parameters.Properties.System.SerialNumber}, ct);
            }
            catch (InvalidCredentialsException)
            {
                return false;
            }

            return true;
        }
    }
}
