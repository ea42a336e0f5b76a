/*
 * Exposes what the add-cameras flow reads from one camera video source: identity, connection
 * security, credentials, snapshot state and image, and the editable name and edit state.
 */
using System.Net;

using Axis.UI.Mvvm;
using CameraCompanion.Cameras.AddCameras.OtherSites;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.SecurityMode;

namespace CameraCompanion.Cameras.AddCameras
{
    internal interface ICameraItemViewModel : IItemViewModel, IFilterable, ISelectable
    {
        uint VideoSourceIndex { get; }

        CameraItemStatus Status { get; }

        System.Windows.Media.ImageSource? Source { get; }

        string Name { get; set; }

        NetworkCredential Credentials { get; }

        int VideoSourceCount { get; }

        bool HasPirSupport { get; }

        string FirmwareVersion { get; }

        string ModelName { get; }

        bool IsMultipleViewDevice { get; }

        bool IsOverview { get; }

        bool IsReadOnly { get; set; }

        bool IsEditing { get; set; }

        string? LocalAddressInOriginalSite { get; }

        ProductType ProductType { get; }

        bool IsAddedFromOtherSite { get; }

        SecurityModeInfo SecurityModeInfo { get; }
    }
}
