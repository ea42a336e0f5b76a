/*
 * Declares reading site info from a file path asynchronously.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Sites.Import.Private {
    internal interface ISiteFileReader {
        Task<SiteInfo> ReadFileAsync(string path);
    }
}
