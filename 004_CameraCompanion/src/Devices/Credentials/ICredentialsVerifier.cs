/*
 * Finds the working admin credentials among suggested ones, either for an address with its
 * security mode or for a VapixDevice, and checks whether a Device's credentials are valid.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using CameraCompanion.SecurityMode;

namespace CameraCompanion.Devices.Credentials
{
    public interface ICredentialsVerifier
    {        
        Task<NetworkCredential> GetCorrectAdminCredentialsAsync(
            string address,
            SecurityModeInfo securityModeInfo,
            IList<NetworkCredential> suggestedCredentials, 
            CancellationToken ct);

        /// <summary>
        /// Takes no SecurityModeInfo, unlike the address overload.
        /// </summary>
        Task<NetworkCredential> GetCorrectAdminCredentialsAsync(VapixDevice vapixDevice, IList<NetworkCredential> suggestedCredentials, CancellationToken ct);

        Task<bool> IsCredentialsValidAsync(Device device, CancellationToken ct);
    }
}
