/*
 * Contract for a discovered camera entry in the add-cameras list, adding a settable status and
 * async contact and connect steps that each return a status.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.AddCameras.OtherSites;

namespace CameraCompanion.Cameras.AddCameras
{
    internal interface IDiscoveredItemViewModel : IItemViewModel
    {
        string StatusMessage { get; }

        CameraItemStatus Status { get; set; }

        bool IsAddedFromOtherSite { get; }

        /// <summary>
        /// Only this step accepts a cancellation token; ConnectAsync takes none.
        /// </summary>
        Task<CameraItemStatus> ContactCameraAsync(CancellationToken ct);

        Task<CameraItemStatus> ConnectAsync();

        void ResetPasswordAndCancelConnect(string newPassword);
    }
}
