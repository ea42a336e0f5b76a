using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates.Private
{
    internal interface IInstallerDownloader
    {
        Task<bool> DownloadLatestVersionAsync(string downloadPath);
    }
}
