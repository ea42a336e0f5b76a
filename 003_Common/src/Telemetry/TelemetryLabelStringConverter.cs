/*
 * Turns each TelemetryLabel value into the fixed, readable label text that Track sends with its
 * events. A static lookup table holds the text, and GetString only indexes into it. Adding a label
 * to the enum therefore also needs a matching entry here.
 */
namespace Common.Telemetry
{
    using System.Collections.Generic;

    /// <summary>
    /// Conversion from <see cref="TelemetryLabel"/> to string.
    /// </summary>
    internal static class TelemetryLabelStringConverter
    {
        /// <summary>
        /// There is one entry for each of the 34 declared TelemetryLabel members. The table is
        /// built once, on first use of the class, and is only read after that. A repeated key in
        /// this initializer would make Add throw during type initialization, so every later use of
        /// the class would fail.
        /// </summary>
        private static readonly Dictionary<TelemetryLabel, string> Dictionary =
            new Dictionary<TelemetryLabel, string>
            {
                { TelemetryLabel.ProgramStart, "Program start" },
                { TelemetryLabel.ProgramExit, "Program exit" },
                { TelemetryLabel.Test, "Test" },
                { TelemetryLabel.CommandEvent, "Command event" },
                { TelemetryLabel.CameraInformation, "Camera information" },
                { TelemetryLabel.DeviceInformation, "Device information" },
                { TelemetryLabel.NumberOfCameras, "Number of cameras" },
                { TelemetryLabel.NumberOfNonCameraDevices, "Number of non camera devices" },
                { TelemetryLabel.NonCameraDeviceInformation, "Non camera device information" },
                { TelemetryLabel.CameraRemoved, "Camera removed" },
                { TelemetryLabel.CameraError, "Camera error" },
                { TelemetryLabel.AddDevicesOutcome, "Add devices outcome" },
                { TelemetryLabel.PeriodicTelemetry, "Periodic telemetry" },
                { TelemetryLabel.SiteLoginResult, "Site login result" },
                { TelemetryLabel.DeviceLoginResult, "Device login result" },
                { TelemetryLabel.StorageError, "Storage error" },
                { TelemetryLabel.ConfigurationViewSubmenuUsed, "Configuration view submenu used" },
                { TelemetryLabel.SwitchedSite, "Switched site" },
                { TelemetryLabel.CustomizeSettings, "Customize settings" },
                { TelemetryLabel.InvestigationModeOpened, "Investigation mode opened" },
                { TelemetryLabel.WorkspaceChanged, "Workspace changed" },
                { TelemetryLabel.ViewChanged, "View changed" },
                { TelemetryLabel.ApplicationSetting, "Application setting" },
                { TelemetryLabel.AddedCamera, "Added camera" },
                { TelemetryLabel.AddedCamerasToSite, "Added cameras to site" },
                { TelemetryLabel.AddedNonCameraDevice, "Added non camera device" },
                { TelemetryLabel.ConfigurationCustomized, "Configuration customized" },
                { TelemetryLabel.ConfigurationUnsuccessful, "Configuration unsuccessful" },
                { TelemetryLabel.MenuChange, "Menu change" },
                { TelemetryLabel.PeriodicPerformanceUpdate, "Periodic performance update" },
                { TelemetryLabel.ShowSequenceTriggered, "Show sequence triggered" },
                { TelemetryLabel.SitesMenuSwitchCamera, "Sites menu switch camera" },
                { TelemetryLabel.StorageErrorEncountered, "Storage error encountered" },
                { TelemetryLabel.WorkspaceSwitched, "Workspace switched" }
            };

        /// <summary>
        /// Track passes the label it is reporting, and the result becomes the event's label text.
        /// For example, TelemetryLabel.SwitchedSite gives "Switched site".
        /// </summary>
        internal static string GetString(TelemetryLabel label)
        {
            // The indexer throws KeyNotFoundException for a value that has no entry, such as an
            // integer cast to TelemetryLabel outside the declared members. No fallback text is
            // produced.
            return Dictionary[label];
        }
    }
}
