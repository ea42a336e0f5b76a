// Stand-in for the maker's Axis.Vapix recorder user API: users of the simulated recorder.
namespace Axis.Vapix.Nvr.Users
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class UserClient : IUserClient
    {
        public async Task<IReadOnlyList<string>> ListUsersAsync(VapixDevice device, CancellationToken ct)
            => SimulatedRecorder.Of(device).Users.Keys.ToList();

        public async Task CreateUserAsync(VapixDevice device, string userName, string password, CancellationToken ct)
        {
            var users = SimulatedRecorder.Of(device).Users;
            if (users.ContainsKey(userName))
            {
                throw new VapixProtocolException($"User {userName} exists already on {device}.");
            }

            users[userName] = password;
            return;
        }

        public async Task UpdateUserAsync(VapixDevice device, string userName, string password, CancellationToken ct)
        {
            var users = SimulatedRecorder.Of(device).Users;
            if (!users.ContainsKey(userName))
            {
                throw new VapixProtocolException($"No user {userName} on {device}.");
            }

            users[userName] = password;
            return;
        }

        public async Task DeleteUserAsync(VapixDevice device, string userName, CancellationToken ct)
        {
            if (!SimulatedRecorder.Of(device).Users.Remove(userName))
            {
                throw new VapixProtocolException($"No user {userName} on {device}.");
            }

            return;
        }
    }
}
