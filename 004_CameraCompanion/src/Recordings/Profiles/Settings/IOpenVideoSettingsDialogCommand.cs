using System.Windows.Input;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    /// <summary>
    /// Opens the video settings dialog of one camera (built per camera id for the configuration list).
    /// </summary>
    internal interface IOpenVideoSettingsDialogCommand : ICommand
    {
    }
}
