/*
 * View model of a camera that has been reached and can be added. Besides its identity, it carries
 * a snapshot image, credentials, capabilities, firmware, model and product type, and the
 * connection info used. It also holds view-source data: index, count, and whether the device has
 * multiple views or is an overview. Name, IsReadOnly and IsEditing are the only settable members
 * it declares.
 */
using System.Net;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using Axis.UI.Mvvm;

namespace CameraCompanion.Cameras.AddCameras.Items
{
    internal interface ICameraItemViewModel : IItemViewModel
    {
        uint VideoSourceIndex { get; }
        CameraItemStatus Status { get; }
        System.Windows.Media.ImageSource Source { get; }
        string Name { get; set; }
        NetworkCredential Credentials { get; }
        int VideoSourceCount { get; }
        DeviceCapabilities DeviceCapabilities { get; }
        string FirmwareVersion { get; }
        string ModelName { get; }
        bool IsMultipleViewDevice { get; }
        bool IsOverview { get; }
        bool IsReadOnly { get; set; }
        bool IsEditing { get; set; }
        string LocalAddressInOriginalSite { get; }
        ProductType ProductType { get; }
        bool IsAddedFromOtherSite { get; }
        ConnectionInfo ConnectionInfo { get; }
    }
}
