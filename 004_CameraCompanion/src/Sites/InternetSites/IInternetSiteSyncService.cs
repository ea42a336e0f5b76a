/*
 * Declares single-instance internet sync in three forms: SynchronizeAsync, the current site or the
 * site list, each optionally incrementing the local version. It also declares a sync of the
 * current site from local internet settings.
 */
using Axis.Core.DependencyInjection;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites {
    [SingleInstance]
    public interface IInternetSiteSyncService { 
        Task SynchronizeAsync(bool incrementLocalVersion, CancellationToken ct);
        Task<bool> SynchronizeCurrentSiteAsync(bool incrementLocalVersion, CancellationToken ct = default);
        Task SynchronizeSiteListAsync(CancellationToken ct = default);
        void SynchronizeCurrentSiteWithLocalInternetSettings();
    }
}
