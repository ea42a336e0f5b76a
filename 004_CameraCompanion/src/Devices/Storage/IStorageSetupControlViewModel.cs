/*
 * Wizard page model for setting up network share storage for cameras. It offers commands to
 * connect and remove shares and keeps a selectable list of cameras beside an observable list of
 * configured ones. It exposes its state as WPF Visibility values for progress and for each
 * section.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Common.Help;
using Axis.UI.Mvvm;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage
{
    internal interface IStorageSetupControlViewModel : IWizardPage, IHelpSource
    {
        ICommand ConnectNetworkShareCommand { get; }

        ICommand RemoveNetworkShareCommand { get; }

        SelectableCollection<IWizardStorageCameraViewModel> NetworkShareCameras { get; }

        ObservableCollection<IWizardStorageCameraViewModel> ConfiguredNetworkShareCameras { get; }

        /// <summary>
        /// IsWorking can be set from outside, unlike the Visibility properties, which are
        /// read-only.
        /// </summary>
        bool IsWorking { get; set; }

        Visibility ProgressVisibility { get; }

        Visibility NetworkShareCamerasVisibility { get; }

        Visibility ConnectNetworkShareVisibility { get; }

        string StorageSetupDescription { get; }
    }
}
