using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.DiagnosticsLoggingInterval</c>.
    /// </summary>
    internal interface IDiagnosticsLoggingIntervalSetting : IReadSetting<int>
    {
    }
}
