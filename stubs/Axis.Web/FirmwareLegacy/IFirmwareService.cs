// Stand-in for the maker's firmware web-service library (legacy API): lists the products and their
// firmware releases, and downloads a release. Calls need a signed-in account's token.
namespace Axis.Web.FirmwareLegacy
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Web.Net;
    using Axis.Web.OAuth;

    public interface IFirmwareService
    {
        Task<IEnumerable<Product>> GetAllProductsAsync(TokenCredentials credentials, CancellationToken ct);

        Task<IEnumerable<Product>> GetProductsAsync(TokenCredentials credentials, IEnumerable<string> productNames, CancellationToken ct);

        Task DownloadFirmwareAsync(Stream target, TokenCredentials credentials, FirmwareInfo firmwareInfo, Action<DownloadTaskProgress> progress, CancellationToken ct);
    }
}
