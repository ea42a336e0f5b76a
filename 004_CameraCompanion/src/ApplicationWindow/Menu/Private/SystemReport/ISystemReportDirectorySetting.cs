using Common.Settings;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    /// <summary>
    /// The folder the save dialog of the system report opens in.
    /// </summary>
    internal interface ISystemReportDirectorySetting : IReadWriteSetting<string>
    {
    }
}
