// Stand-in for the maker's Axis.Vapix recorder user API (the recorder's own storage users).
namespace Axis.Vapix.Nvr.Users
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IUserClient
    {
        Task<IReadOnlyList<string>> ListUsersAsync(VapixDevice device, CancellationToken ct);

        Task CreateUserAsync(VapixDevice device, string userName, string password, CancellationToken ct);

        Task UpdateUserAsync(VapixDevice device, string userName, string password, CancellationToken ct);

        Task DeleteUserAsync(VapixDevice device, string userName, CancellationToken ct);
    }
}
