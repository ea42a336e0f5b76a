using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.AddCameras.OtherSites;
using CameraCompanion.Devices.Webpage;
using CameraCompanion.Properties;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows;
using System;

namespace CameraCompanion.Cameras.AddCameras.Items
{
    /// <summary>
    /// The members of <see cref="InvalidItemViewModel"/> that its callers use.
    /// </summary>
    internal interface IInvalidItemViewModel : IItemViewModel
    {
        event EventHandler<SelectedStateChangedEventArgs> IsSelectedChanged;

        InternetCameraInfo InternetCameraInfo { get; }

        ICommand DisplayCameraPageCommand { get; }

        string ToolTipText { get; }

        string TitleText { get; }

        string Address { get; }

        uint Port { get; }

        Visibility FilterVisibility { get; }

        string SerialNumber { get; }

        bool IsManuallyAdded { get; }

        bool IsSelected { get; }

        string AddressAndNonDefaultPort { get; }

        object[] GetFilterableObjects();
    }
}
