// Stand-in for the maker's Axis.Vapix stream profile API on the simulated devices: the profiles are kept as the
// device parameters StreamProfile.<name>.Name/Description/Parameters, as the parameter API lists them.
namespace Axis.Vapix.StreamProfiles
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class StreamProfileClient : IStreamProfileClient
    {
        public Task<IEnumerable<StreamProfile>> ListStreamProfilesAsync(VapixDevice device, IEnumerable<string> streamProfileNames, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Operator);
            var names = streamProfileNames?.ToList() ?? new List<string>();
            IEnumerable<StreamProfile> profiles = simulated.GetParameters(new[] { "StreamProfile" })
                .Where(p => p.Key.EndsWith(".Name", System.StringComparison.Ordinal))
                .Select(p => Read(simulated, p.Value))
                .Where(p => names.Count == 0 || names.Contains(p.Name))
                .ToList();
            return Task.FromResult(profiles);
        }

        public Task CreateStreamProfilesAsync(VapixDevice device, IEnumerable<StreamProfile> streamProfiles, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            var profiles = streamProfiles.ToList();
            var existing = profiles.FirstOrDefault(p => simulated.GetParameter(Group(p.Name) + "Name") != null);
            if (existing != null)
            {
                throw new VapixProtocolException($"The stream profile {existing.Name} already exists on {device}.");
            }

            profiles.ForEach(p => Write(simulated, p));
            return Task.CompletedTask;
        }

        public Task UpdateStreamProfileAsync(VapixDevice device, StreamProfile streamProfile, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            if (simulated.GetParameter(Group(streamProfile.Name) + "Name") == null)
            {
                throw new VapixProtocolException($"No stream profile {streamProfile.Name} on {device}.");
            }

            Write(simulated, streamProfile);
            return Task.CompletedTask;
        }

        public Task RemoveStreamProfilesAsync(VapixDevice device, IEnumerable<string> streamProfileNames, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            foreach (var name in streamProfileNames)
            {
                foreach (var key in new[] { "Name", "Description", "Parameters" })
                {
                    simulated.RemoveParameter(Group(name) + key);
                }
            }

            return Task.CompletedTask;
        }

        private static string Group(string name) => $"StreamProfile.{name}.";

        private static StreamProfile Read(SimulatedDevice device, string name)
            => new StreamProfile(name, device.GetParameter(Group(name) + "Description"), device.GetParameter(Group(name) + "Parameters"));

        private static void Write(SimulatedDevice device, StreamProfile profile)
        {
            device.SetParameter(Group(profile.Name) + "Name", profile.Name);
            device.SetParameter(Group(profile.Name) + "Description", profile.Description);
            device.SetParameter(Group(profile.Name) + "Parameters", profile.Parameters);
        }
    }
}
