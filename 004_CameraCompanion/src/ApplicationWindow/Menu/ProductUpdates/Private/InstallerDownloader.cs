/*
 * Downloads the latest product installer to a given local path. The source address comes from a
 * setting, and the transfer is handed to the shared background downloader under a fixed job
 * display name. The task's boolean result comes straight from that downloader.
 */
using System.Threading.Tasks;
using Common.FileDownload;
using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates.Private
{
    internal class InstallerDownloader : IInstallerDownloader
    {
        /// <summary>
        /// This is the display name the background download job is given.
        /// </summary>
        private const string BitsJobDisplayName = "Camera Companion Classic File Download";

        private readonly IUpdateDownloadAddressSetting updateDownloadAddressSetting;
        private readonly IBackgroundDownloader backgroundDownloader;

        public InstallerDownloader(
            IUpdateDownloadAddressSetting updateDownloadAddressSetting, 
            IBackgroundDownloader backgroundDownloader)
        {
            this.updateDownloadAddressSetting = updateDownloadAddressSetting;
            this.backgroundDownloader = backgroundDownloader;
        }

        public Task<bool> DownloadLatestVersionAsync(string downloadPath)
        {
            return backgroundDownloader.DownloadFileAsync(
                BitsJobDisplayName, 
                updateDownloadAddressSetting.Value, 
                downloadPath);
        }
    }
}
