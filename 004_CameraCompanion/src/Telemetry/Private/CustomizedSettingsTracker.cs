/*
 * On disposal, reads seven application settings, turns each into an invariant-culture string and
 * sends them together as one telemetry event in the Configuration category under the
 * ConfigurationCustomized label. Start does nothing, so the event reports the values the settings
 * hold when the plugin is disposed, not at startup. The settings come in through the constructor
 * and are only read.
 */
using System;
using System.Globalization;
using CameraCompanion.ApplicationStartup.AutoStart;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.LiveView.FullScreen;
using CameraCompanion.Media.Snapshot;
using CameraCompanion.Media.Video;
using CameraCompanion.Recordings.Export;
using Common.Telemetry;

namespace CameraCompanion.Telemetry.Private
{
    /// <summary>
    /// Runs as an auto-started plugin whose only work happens in Dispose.
    /// </summary>
    class CustomizedSettingsTracker : IAutoStartedPlugin
    {
        readonly IForceSoftwareRenderingSetting forceSoftwareRenderingSetting;
        readonly IStartInFullScreenSetting startInFullScreenSetting;
        readonly ISequenceItemDurationSetting sequenceItemDurationSetting;
        readonly IOpenSnapshotFolderSetting openSnapshotFolderSetting;
        readonly IHardwareDecodingSetting hardwareDecodingSetting;
        readonly IOpenExportFolderSetting openExportFolderSetting;
        readonly IExportFormatSetting exportFormatSetting;

        public CustomizedSettingsTracker(IForceSoftwareRenderingSetting forceSoftwareRenderingSetting, IStartInFullScreenSetting startInFullScreenSetting, ISequenceItemDurationSetting sequenceItemDurationSetting,
            IOpenSnapshotFolderSetting openSnapshotFolderSetting, IHardwareDecodingSetting hardwareDecodingSetting, IOpenExportFolderSetting openExportFolderSetting, IExportFormatSetting exportFormatSetting)
        {
            this.forceSoftwareRenderingSetting = forceSoftwareRenderingSetting;
            this.startInFullScreenSetting = startInFullScreenSetting;
            this.sequenceItemDurationSetting = sequenceItemDurationSetting;
            this.openSnapshotFolderSetting = openSnapshotFolderSetting;
            this.hardwareDecodingSetting = hardwareDecodingSetting;
            this.openExportFolderSetting = openExportFolderSetting;
            this.exportFormatSetting = exportFormatSetting;
        }

        public void Dispose()
        {
            // Sending from Dispose means any change the user made during the session is included
            // in the reported values.
            TrackCustomizeSettings();
        }

        public void Start()
        {
        }

        void TrackCustomizeSettings()
        {
            // The stored setting forces software rendering, so it is negated to report whether
            // hardware rendering is on: a stored true is sent as "False".
            var hardwareRendering = !forceSoftwareRenderingSetting.Value;
            // Each value is converted with the invariant culture so its text does not depend on
            // the user's locale. The start-in-full-screen value goes under the "Autostart in split
            // view" key, and the export-folder value under the "Open recordings directory enabled"
            // key.
            var trackData = TrackData.Create().AddAutostartConfigurationSetting(startInFullScreenSetting.Value.ToString(CultureInfo.InvariantCulture)).AddHardwareRenderingConfigurationSetting(hardwareRendering.ToString(CultureInfo.InvariantCulture))
                .AddHardwareDecodingConfigurationSetting(hardwareDecodingSetting.Value.IsEnabled.ToString(CultureInfo.InvariantCulture))
                .AddSequenceDurationConfigurationSetting(sequenceItemDurationSetting.Value.ToInvariantString())
                .AddOpenSnapshotFolderConfigurationSetting(openSnapshotFolderSetting.Value.ToString(CultureInfo.InvariantCulture))
                .AddOpenRecordingsFolderConfigurationSetting(openExportFolderSetting.Value.ToString(CultureInfo.InvariantCulture))
                .AddExportFormatConfigurationSetting(exportFormatSetting.Value.ExportFormatString);
            Track.Event(TelemetryCategory.Configuration, TelemetryLabel.ConfigurationCustomized, trackData);
        }
    }
}
