// Stand-in for the maker's Axis.Vapix device API: the accounts of the simulated device. A device
// without accounts (after a factory default) takes its first account from anyone; after that an
// admin account is needed.
namespace Axis.Vapix.Users
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class UsersClient : IUsersClient
    {
        public Task<IList<User>> ListAllUsersAsync(VapixDevice device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            IList<User> users = simulated.Users.Select(u => new User(u.Name, u.Group, true, null, null, u.Group == UserGroup.Root ? PrimaryUserGroup.Admin : PrimaryUserGroup.Users)).ToList();
            return Task.FromResult(users);
        }

        public Task AddUserAsync(VapixDevice device, User user, CancellationToken ct, bool failIfExists)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Reach(device);
            if (simulated.Users.Count > 0)
            {
                SimulatedDevices.Authorize(device, UserGroup.Admin);
            }

            var existing = simulated.FindUser(user.Name);
            if (existing != null && failIfExists)
            {
                throw new VapixProtocolException($"Account {user.Name} already exists on {device}.");
            }

            if (existing == null)
            {
                simulated.Users.Add(new SimulatedUser { Name = user.Name, Password = user.Password, Group = user.Group });
            }
            else
            {
                existing.Password = user.Password;
                existing.Group = user.Group;
            }

            return Task.CompletedTask;
        }

        public Task UpdatePasswordAsync(VapixDevice device, string userName, string password, CancellationToken ct)
        {
            Find(device, userName, ct).Password = password;
            return Task.CompletedTask;
        }

        public Task UpdateUserAsync(VapixDevice device, User user, CancellationToken ct)
        {
            var existing = Find(device, user.Name, ct);
            existing.Group = user.Group;
            if (user.Password != null)
            {
                existing.Password = user.Password;
            }

            return Task.CompletedTask;
        }

        public Task RemoveUserAsync(VapixDevice device, string userName, CancellationToken ct)
        {
            var existing = Find(device, userName, ct);
            SimulatedDevices.Reach(device).Users.Remove(existing);
            return Task.CompletedTask;
        }

        private static SimulatedUser Find(VapixDevice device, string userName, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            return SimulatedDevices.Authorize(device, UserGroup.Admin).FindUser(userName)
                ?? throw new VapixProtocolException($"Account {userName} does not exist on {device}.", System.Net.HttpStatusCode.NotFound);
        }
    }
}
