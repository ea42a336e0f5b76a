/*
 * Adds or removes a per-user Windows autostart entry. The entry is a value in the current user's
 * Run key, named by the product name setting. Both methods open the key for writing, change that
 * one value and close the key again.
 */
using System.Reflection;
using Axis.Core.Logging;
using Common.Settings;
using Microsoft.Win32;

namespace CameraCompanion.ApplicationStartup.AutoStart.Private
{
    internal class WindowsStartupService : IWindowsStartupService
    {
        private const string UserRunRegistryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        private readonly IProductNameSetting productNameSetting;

        public WindowsStartupService(IProductNameSetting productNameSetting)
        {
            this.productNameSetting = productNameSetting;
        }

        public void AddApplicationToWindowsStartup()
        {
            Log.Info("Setting application startup key");

            using (var rk = Registry.CurrentUser.OpenSubKey(UserRunRegistryPath, true))
            {
                // The value's data is the entry assembly's file path. If the Run key cannot be
                // opened, the null-conditional call skips the write without an error.
                rk?.SetValue(productNameSetting.Value, Assembly.GetEntryAssembly().Location);
            }
        }

        public void RemoveApplicationFromWindowsStartup()
        {
            Log.Info("Removing application startup key");

            using (var rk = Registry.CurrentUser.OpenSubKey(UserRunRegistryPath, true))
            {
                // Passing false means deleting a value that is not there raises no exception, so
                // removing twice is harmless.
                rk?.DeleteValue(productNameSetting.Value, false);
            }
        }
    }
}
