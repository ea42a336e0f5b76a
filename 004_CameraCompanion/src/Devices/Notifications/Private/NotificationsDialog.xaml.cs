/*
 * Code-behind for the notifications dialog; the constructor only loads the dialog's XAML-defined
 * content.
 */
namespace CameraCompanion.Devices.Notifications.Private
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;

    internal partial class NotificationsDialog
    {
        public NotificationsDialog()
        {
            this.InitializeComponent();
        }
    }
}
