/*
 * Gives the remote access configuration page its title and tooltip from localized resources, a
 * fixed help topic identifier and a constant tracking name.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Properties;

namespace CameraCompanion.Configuration.Private.RemoteAccess
{
    internal class RemoteAccessControlViewModel : ViewModelBase, IRemoteAccessControlViewModel
    {
        public string Title => Resources.RemoteAccessControl_Title;
        public string ToolTip => Resources.RemoteAccessControl_ToolTip;
        public global::Common.Help.HelpId HelpId => global::Common.Help.HelpId.ConfigurationRemoteAccess;
        public string TrackName => "Remote Access";
    }
}
