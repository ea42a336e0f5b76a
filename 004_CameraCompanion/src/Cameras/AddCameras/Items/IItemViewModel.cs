/*
 * Common base of every item in the add-camera list: address and port, serial number, internet-site
 * info, a settable filter visibility, a manual-add flag and an unload hook.
 */
using System.Windows;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.AddCameras.OtherSites;

namespace CameraCompanion.Cameras.AddCameras.Items
{
    internal interface IItemViewModel : IFilterable, ISelectable, IViewModelBase
    {
        string Address { get; }
        uint Port { get; }
        InternetCameraInfo InternetCameraInfo { get; }
        Visibility FilterVisibility { get; set; }
        string SerialNumber { get; }
        bool IsManuallyAdded { get; }
        void OnUnloaded();
    }
}
