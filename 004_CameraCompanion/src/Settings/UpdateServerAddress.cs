/*
 * Holds the update-check address as a read-only composite format string; whoever formats it must
 * supply three arguments for placeholders {0} to {2}.
 */
using CameraCompanion.ApplicationWindow.Menu.ProductUpdates;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class UpdateServerAddress : ApplicationReadOnlySetting<string>, IUpdateServerAddressSetting
    {
        public UpdateServerAddress()
            : base("https://www.vendor.example/r?keyword=prodversion&product=acc&current={0}&os={1}&lang={2}")
        {
        }
    }
}
