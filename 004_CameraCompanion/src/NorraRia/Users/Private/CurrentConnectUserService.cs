/*
 * Fetches the logged-in NorraRia user once and then serves the cached value, with an async lock so
 * that overlapping callers share a single fetch.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Threading;
using CameraCompanion.Wrappers.Connect.Users;
using JetBrains.Annotations;

namespace CameraCompanion.NorraRia.Users.Private
{
    [SingleInstance]
    internal class CurrentConnectUserService : ICurrentConnectUserService
    {
        private readonly IUsersClientWrapper usersClientWrapper;
        private readonly AsyncLock asyncLock = new AsyncLock();

        private NorraRiaUser CurrentUser { get; set; }

        public CurrentConnectUserService([NotNull] IUsersClientWrapper usersClientWrapper)
        {
            this.usersClientWrapper = usersClientWrapper;
        }

        public async Task<NorraRiaUser> GetCurrentUserAsync(CancellationToken ct)
        {
            using (await asyncLock.LockAsync())
            {
                // The lock is held across the fetch, so concurrent first calls make only one
                // request. A null result is not cached, so the next call fetches again.
                return CurrentUser ?? (CurrentUser = await usersClientWrapper.GetCurrentUserAsync(ct));
            }
        }
    }
}
