// Stand-in for the maker's Axis.Vapix recorder user API: users of the simulated recorder, which are the
// recorder's accounts (a user made here logs in to the recorder).
namespace Axis.Vapix.Nvr.Users
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class UserClient : IUserClient
    {
        public async Task<IReadOnlyList<string>> ListUsersAsync(VapixDevice device, CancellationToken ct)
            => Recorder(device).Users.Select(u => u.Name).ToList();

        public async Task CreateUserAsync(VapixDevice device, string userName, string password, CancellationToken ct)
        {
            var recorder = Recorder(device);
            if (recorder.FindUser(userName) != null)
            {
                throw new VapixProtocolException($"User {userName} exists already on {device}.");
            }

            recorder.Users.Add(new SimulatedUser { Name = userName, Password = password });
            return;
        }

        public async Task UpdateUserAsync(VapixDevice device, string userName, string password, CancellationToken ct)
        {
            var user = Recorder(device).FindUser(userName);
            if (user == null)
            {
                throw new VapixProtocolException($"No user {userName} on {device}.");
            }

            user.Password = password;
            return;
        }

        public async Task DeleteUserAsync(VapixDevice device, string userName, CancellationToken ct)
        {
            var recorder = Recorder(device);
            if (!recorder.Users.Remove(recorder.FindUser(userName)))
            {
                throw new VapixProtocolException($"No user {userName} on {device}.");
            }

            return;
        }

        private static SimulatedDevice Recorder(VapixDevice device)
        {
            SimulatedRecorder.Of(device);
            return SimulatedDevices.Reach(device);
        }
    }
}
