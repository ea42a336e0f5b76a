/*
 * Declares building site sheet data from site configuration data.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Sites.ConfigurationSheet.Private {
    internal interface IConfigurationSheetBuilder {
        Task<SiteSheetData> BuildSiteSheetDataAsync(SiteConfigurationData siteConfigurationData);
    }
}
