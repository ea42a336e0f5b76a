/*
 * Declares the admin password dialog: the current, new and confirmed passwords, plus a settable
 * visibility for the current password field.
 */
using Axis.UI.Mvvm;
using System.Windows;

namespace CameraCompanion.Sites.Access.User.Private {
    internal interface IAdminAccountDialogViewModel : IExtendedDialogViewModelBase {
        string CurrentPassword { get; set; }
        string Password { get; set; }
        string ConfirmPassword { get; set; }

        Visibility CurrentPasswordVisibility { get; set; }
    }
}
