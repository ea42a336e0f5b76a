/*
 * View model exposing a command to open the storage dialog and the network share path text.
 */
namespace CameraCompanion.Devices.Storage
{
    internal interface IStorageDetailsViewModel
    {
        IOpenStorageDialogCommand OpenStorageDialogCommand { get; }

        string NetworkSharePath { get; }
    }
}
