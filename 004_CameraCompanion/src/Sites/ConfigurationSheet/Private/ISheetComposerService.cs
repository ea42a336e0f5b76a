/*
 * Declares writing a configuration sheet for site sheet data to a file path.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Sites.ConfigurationSheet.Private {
    internal interface ISheetComposerService {
        Task CreateConfigurationSheetAsync(string filePath, SiteSheetData siteSheetData);
    }
}
