using System.Collections.ObjectModel;
using System.Windows.Input;
using Axis.UI.Mvvm;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard
{
    /// <summary>
    /// One SD card of the storage dialog with the cameras that record to it, one slot each.
    /// </summary>
    internal interface ISDCardControlViewModel : IViewModelBase
    {
        StorageConfiguration StorageConfiguration { get; }

        string DiskDisplayName { get; }

        ObservableCollection<ISDCardSlot> SDCardSlots { get; }

        bool HasMoreThanTwoCameras { get; }

        bool CanBeEncrypted { get; }

        ICommand TroubleshootingCommand { get; }
    }
}
