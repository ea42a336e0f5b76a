/*
 * View model for configuration protection. It exposes a settable protected flag, a read-only
 * site-password flag, and visibilities for the control and the password information.
 */
using Axis.UI.Mvvm;
using System.Windows;

namespace CameraCompanion.Sites.Access.Workspace
{
    internal interface IConfigurationAccessControlViewModel : IViewModelBase
    {
        bool IsConfigurationProtected { get; set; }

        bool IsSitePasswordProtected { get; }

        Visibility ControlVisibility { get; }

        Visibility PasswordInformationVisibility { get; }
    }
}
