using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas
{
    /// <summary>
    /// The automatically configurable NAS: its credentials check and default user name.
    /// </summary>
    internal interface INasService
    {
        Task<NasCommunicationResult> ValidateCredentialsAsync(NetworkCredential credentials, string host, CancellationToken ct);

        Task<string> GetDefaultUserNameAsync(string host, CancellationToken ct);

        Task<bool> IsAutoConfigurableNasAsync(string host, CancellationToken ct);

        Task<bool> DeleteCameraFromNasAsync(CameraNasInfo cameraNasInfo, CancellationToken ct);

        Task<NasConfiguration> BuildNasConfigurationAsync(string host, NetworkCredential credentials, string shareName, IEnumerable<CameraNasInfo> cameraNasInfos, CancellationToken ct);

        Task ConfigureNasAsync(NasConfiguration configuration, CancellationToken ct);
    }
}
