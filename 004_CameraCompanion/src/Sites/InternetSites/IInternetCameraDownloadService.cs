/*
 * Declares a single-instance async download and update of internet cameras, with a separate
 * cancel.
 */
using Axis.Core.DependencyInjection;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites {
    [SingleInstance]
    public interface IInternetCameraDownloadService {
        Task DownloadAsync();
        Task UpdateAsync();
        void Cancel();
    }
}
