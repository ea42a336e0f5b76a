/*
 * Backs the remove-camera dialog with a message, recording stop and remove choices, settable user
 * name and password, and warning visibility.
 */
using System.Windows;
using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    internal interface IRemoveCameraDialogViewModel : IExtendedDialogViewModelBase
    {
        string RemoveMessage { get; }

        bool IsStopRecordingsChecked { get; set; }
        
        bool IsRemoveRecordingsChecked { get; set; }
        
        bool IsStopRecordingsOptionAvailable { get; }
        
        bool IsRemoveRecordingsOptionAvailable { get; }
        
        /// <summary>
        /// Of the two recording choices, stop recordings alone has an enabled flag; remove
        /// recordings has availability alone.
        /// </summary>
        bool IsStopRecordingsOptionEnabled { get; }
        
        string UserName { get; set; }
        
        string Password { get; set; }

        Visibility WarningVisibility { get; }
    }
}
