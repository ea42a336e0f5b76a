// Stand-in for the maker's firmware web service (legacy API). The "server" is a local folder
// (CatalogFolder, by default FirmwareServerStandIn under the temp folder) with one sub-folder per
// product name holding firmware files named "<version>.bin"; nothing is fetched from the network.
// Without a token every call fails as the service does for an unsigned request.
namespace Axis.Web.FirmwareLegacy
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Web.Net;
    using Axis.Web.OAuth;

    public class FirmwareService : IFirmwareService
    {
        public static string CatalogFolder { get; set; } = Path.Combine(Path.GetTempPath(), "FirmwareServerStandIn");

        public Task<IEnumerable<Product>> GetAllProductsAsync(TokenCredentials credentials, CancellationToken ct)
        {
            RequireCredentials(credentials);
            ct.ThrowIfCancellationRequested();
            if (!Directory.Exists(CatalogFolder))
            {
                return Task.FromResult(Enumerable.Empty<Product>());
            }

            var products = Directory.GetDirectories(CatalogFolder)
                .Select(folder => new Product(
                    Path.GetFileName(folder),
                    Directory.GetFiles(folder, "*.bin").Select(file => new FirmwareInfo(Path.GetFileNameWithoutExtension(file), file))))
                .ToList();
            return Task.FromResult<IEnumerable<Product>>(products);
        }

        public async Task<IEnumerable<Product>> GetProductsAsync(TokenCredentials credentials, IEnumerable<string> productNames, CancellationToken ct)
        {
            var names = productNames.ToList();
            var products = await GetAllProductsAsync(credentials, ct);
            return products.Where(p => names.Contains(p.Name)).ToList();
        }

        public async Task DownloadFirmwareAsync(Stream target, TokenCredentials credentials, FirmwareInfo firmwareInfo, Action<DownloadTaskProgress> progress, CancellationToken ct)
        {
            RequireCredentials(credentials);
            if (!File.Exists(firmwareInfo.DownloadFirmwarePath))
            {
                throw new AxisWebException($"Firmware {firmwareInfo} not found.");
            }

            using (var source = File.OpenRead(firmwareInfo.DownloadFirmwarePath))
            {
                var buffer = new byte[81920];
                long received = 0;
                int read;
                while ((read = await source.ReadAsync(buffer, 0, buffer.Length, ct)) > 0)
                {
                    await target.WriteAsync(buffer, 0, read, ct);
                    received += read;
                    progress?.Invoke(new DownloadTaskProgress(received, source.Length));
                }
            }
        }

        private static void RequireCredentials(TokenCredentials credentials)
        {
            if (string.IsNullOrEmpty(credentials?.Token))
            {
                throw new AxisWebException("Not authorized: the firmware service needs a signed-in account.");
            }
        }
    }
}
