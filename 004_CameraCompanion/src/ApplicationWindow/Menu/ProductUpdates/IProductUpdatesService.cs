using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    /// <summary>
    /// Asks the version feed for the latest product version, tells when a newer one exists and
    /// fetches and starts its installer.
    /// </summary>
    internal interface IProductUpdatesService
    {
        event EventHandler<NewUpdateEventArgs> NewUpdateAvailable;

        Task<UpdateResult> CheckForUpdateAsync(bool isUpdateInitiatedByUser, CancellationToken ct);

        Task CheckForUpdateAndDownloadAsync(CancellationToken ct);

        Task DownloadLatestVersionAsync();
    }
}
