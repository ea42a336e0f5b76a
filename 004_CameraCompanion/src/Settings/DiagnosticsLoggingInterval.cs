/*
 * Holds the diagnostics logging interval as a read-only integer setting fixed at 600000; unlike
 * the timeout settings it offers no TimeSpan conversion.
 */
using CameraCompanion.ApplicationStartup.Services.Private.Diagnostics;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class DiagnosticsLoggingInterval : ApplicationReadOnlySetting<int>, IDiagnosticsLoggingIntervalSetting
    {
        public DiagnosticsLoggingInterval()
            : base(600000)
        {
        }
    }
}
