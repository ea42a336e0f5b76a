/*
 * Holds the download address of the product update installer as a read-only string setting,
 * exposed through IUpdateDownloadAddressSetting.
 */
using CameraCompanion.ApplicationWindow.Menu.ProductUpdates.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class UpdateDownloadAddress : ApplicationReadOnlySetting<string>, IUpdateDownloadAddressSetting
    {
        public UpdateDownloadAddress()
            : base("https://www.vendor.example/ftp/pub_soft/cam_srv/cam_companion/latest/ObbeViaSetup.exe")
        {
        }
    }
}
