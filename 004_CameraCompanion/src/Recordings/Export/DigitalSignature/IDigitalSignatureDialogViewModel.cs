/*
 * Dialog view-model for choosing password signing of an export; it holds password, confirmation
 * and that choice, with change notification.
 */
using System.ComponentModel;
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.Export.DigitalSignature
{
    internal interface IDigitalSignatureDialogViewModel : IDialogViewModelBase, INotifyPropertyChanged
    {
        string Password { get; set; }
        string ConfirmPassword { get; set; }
        bool IsSignWithPasswordSelected { get; set; }
    }
}
