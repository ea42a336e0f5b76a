/*
 * Declares importing a site file, optionally replacing an existing site, with a three-way result.
 * It also declares checking whether any site already uses a name.
 */
using Axis.Core.DependencyInjection;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.Import {
    public enum ImportResult { ImportFailed, Successful, UnreadableFileVersion }

    public interface IImportSiteService {
        Task<ImportResult> ImportSiteAsync(string path, bool replaceIfExisting, string suggestedSiteName);
        bool IsSiteNameUsedByAnySite(string name);
    }
}
