/*
 * Password entry dialog view model that holds the entered text and a message visibility.
 */
using Axis.UI.Mvvm;
using System.Windows;

namespace CameraCompanion.Sites.Access.Workspace
{
    internal interface IEnterPasswordDialogViewModel : IExtendedDialogViewModelBase
    {
        Visibility MessageVisibility { get; }

        string EnteredPassword { get; set; }
    }
}
