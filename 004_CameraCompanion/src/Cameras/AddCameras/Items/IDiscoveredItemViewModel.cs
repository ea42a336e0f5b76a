/*
 * Item for a camera found by discovery. Contacting and connecting both return the resulting
 * CameraItemStatus, and only ContactCameraAsync takes a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras.AddCameras.Items
{
    internal interface IDiscoveredItemViewModel : IItemViewModel
    {
        string StatusMessage { get; }
        CameraItemStatus Status { get; set; }
        bool IsAddedFromOtherSite { get; }

        Task<CameraItemStatus> ContactCameraAsync(CancellationToken ct);
        Task<CameraItemStatus> ConnectAsync();
        void ResetPasswordAndCancelConnect(string newPassword);
    }
}
