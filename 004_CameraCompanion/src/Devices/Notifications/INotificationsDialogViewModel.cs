using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Dialog;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.NorraRia.Devices.Events;
using CameraCompanion.NorraRia.Devices;
using CameraCompanion.Wrappers.Connect.Devices;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Notifications
{
    /// <summary>
    /// The members of NotificationsDialogViewModel that its callers use.
    /// </summary>
    internal interface INotificationsDialogViewModel
    {
        IAsyncCommand ToggleNotificationsCommand { get; }

        CameraCompanion.Devices.ProductInfo.ProductType ProductType { get; }

        bool IsActive { get; }
    }
}
