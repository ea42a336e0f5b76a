/*
 * Members shared by the camera list entries: address, port, serial number and internet camera
 * info, plus a settable WPF Visibility for filtering.
 */
using System.Windows;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.AddCameras.OtherSites;

namespace CameraCompanion.Cameras.AddCameras
{
    internal interface IItemViewModel : IFilterable, ISelectable
    {
        string Address { get; }

        int Port { get; }

        InternetCameraInfo InternetCameraInfo { get; }

        Visibility FilterVisibility { get; set; }

        string SerialNumber { get; }
    }
}
