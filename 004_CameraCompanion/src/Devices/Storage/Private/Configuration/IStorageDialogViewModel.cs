using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.UI.Mvvm;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
    /// <summary>
    /// The storage dialog of one camera: the storage panels that fit it and the days to keep
    /// recordings.
    /// </summary>
    internal interface IStorageDialogViewModel : IDialogViewModelBase
    {
        string CameraName { get; }

        IReadOnlyList<IStorageControlViewModel> StorageControls { get; }

        IStorageControlViewModel SelectedStorageControl { get; set; }

        int? MaxNumberOfDays { get; set; }

        Task LoadStorageControlsAsync();
    }
}
