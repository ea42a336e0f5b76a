/*
 * Declares gathering site configuration data, cancellably, and then writing a configuration sheet
 * from that data to a file.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.ConfigurationSheet {
    public interface IConfigurationSheetService {
        Task<SiteConfigurationData> GetConfigurationDataAsync(CancellationToken ct);
        Task CreateConfigurationSheetAsync(string filePath, SiteConfigurationData siteConfigurationData);
    }
}
