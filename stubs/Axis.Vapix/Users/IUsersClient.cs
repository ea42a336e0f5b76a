// Stand-in for the maker's Axis.Vapix device API: the account client of a device.
namespace Axis.Vapix.Users
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IUsersClient
    {
        Task<IList<User>> ListAllUsersAsync(VapixDevice device, CancellationToken ct);

        Task AddUserAsync(VapixDevice device, User user, CancellationToken ct, bool failIfExists);

        Task UpdatePasswordAsync(VapixDevice device, string userName, string password, CancellationToken ct);

        Task UpdateUserAsync(VapixDevice device, User user, CancellationToken ct);

        Task RemoveUserAsync(VapixDevice device, string userName, CancellationToken ct);
    }
}
