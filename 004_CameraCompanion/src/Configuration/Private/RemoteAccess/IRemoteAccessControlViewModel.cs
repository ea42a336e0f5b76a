using Axis.UI.Mvvm;
using CameraCompanion.Properties;

namespace CameraCompanion.Configuration.Private.RemoteAccess
{
    /// <summary>
    /// The members of RemoteAccessControlViewModel that its callers use.
    /// </summary>
    internal interface IRemoteAccessControlViewModel
    {
        string Title { get; }

        string ToolTip { get; }

        global::Common.Help.HelpId HelpId { get; }

        string TrackName { get; }
    }
}
