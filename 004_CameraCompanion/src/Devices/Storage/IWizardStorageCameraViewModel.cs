/*
 * Wizard row model for one camera's storage. It wraps a WizardCamera with display text, user name,
 * snapshot and share info, and is selectable through ISelectable.
 */
using System.Windows;
using System.Windows.Media;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.SetupWizard;
using Axis.UI.Mvvm;

namespace CameraCompanion.Devices.Storage
{
    internal interface IWizardStorageCameraViewModel : IViewModelBase, ISelectable
    {
        WizardCamera Camera { get; }

        string CameraName { get; }

        string StoragePresentationText { get; }

        string UserName { get; }

        Visibility RemoveButtonVisibility { get; }

        bool IsNetworkShareToolTipVisible { get; }

        NetworkShareInfo NetworkShareInfo { get; }

        ImageSource Snapshot { get; }

        bool HasValidNetworkStorage { get; }

        /// <summary>
        /// Lets other code push an IStorageInformation into the row, separate from the read-only
        /// properties above.
        /// </summary>
        void SetStorageInformation(IStorageInformation information);
    }
}
