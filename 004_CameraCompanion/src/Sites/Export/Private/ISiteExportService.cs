/*
 * Declares an async export of a site to a file name.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Sites.Export.Private {
    internal interface ISiteExportService {
        Task ExportSiteToFileAsync(string fileName);
    }
}
