// Stand-in for the maker's Axis.Vapix device API: answers parameter requests from the simulated
// device at the request's address (see Simulation/SimulatedDevices). A disk's cleanup settings
// (Storage.<disk group>.Cleanup*) can be set for each disk the device has, and set the disk's cleanup age.
namespace Axis.Vapix.Param
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Param.ParameterDefinitions;
    using Axis.Vapix.Simulation;

    public class ParamClient : IParamClient
    {
        public Task<NameValueCollection> GetAllParametersAsync(VapixDevice device, UserGroup userGroup, CancellationToken ct)
            => GetParametersAsync(device, userGroup, new List<string>(), ct);

        /// <summary>Each name may be a parameter, a group (all parameters below it) or hold * for any one index.</summary>
        public Task<NameValueCollection> GetParametersAsync(VapixDevice device, UserGroup userGroup, IList<string> parameters, CancellationToken ct, TimeSpan? httpTimeout = null)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Viewer);
            var result = new NameValueCollection();
            foreach (var parameter in simulated.GetParameters(parameters))
            {
                result[parameter.Key] = parameter.Value;
            }

            if (parameters.Count > 0 && result.Count == 0)
            {
                throw new VapixProtocolException($"# Error: Error -1 getting param in group '{string.Join(",", parameters)}'");
            }

            return Task.FromResult(result);
        }

        public Task SetParametersAsync(VapixDevice device, UserGroup userGroup, NameValueCollection parameters, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            var unknown = parameters.AllKeys.Where(name => simulated.GetParameter(name) == null && CleanedDisk(simulated, name) == null).ToList();
            if (unknown.Count > 0)
            {
                throw new VapixProtocolException($"# Error: Error setting '{string.Join(",", unknown)}'");
            }

            foreach (var name in parameters.AllKeys)
            {
                simulated.SetParameter(name, parameters[name]);
                if (name.EndsWith(".CleanupMaxAge", StringComparison.OrdinalIgnoreCase) && CleanedDisk(simulated, name) is Disks.SimulatedDisk disk)
                {
                    disk.CleanupMaxAge = int.Parse(parameters[name], System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>The disk whose cleanup a name like Storage.S0.CleanupMaxAge sets, or null.</summary>
        private static Disks.SimulatedDisk CleanedDisk(SimulatedDevice device, string name)
        {
            var parts = name.Split('.');
            return parts.Length == 3 && parts[0] == "Storage" && parts[2].StartsWith("Cleanup", StringComparison.Ordinal)
                ? Disks.SimulatedDisks.Of(device).FirstOrDefault(d => d.Group == parts[1])
                : null;
        }

        public async Task TrySetParametersAsync(VapixDevice device, UserGroup userGroup, NameValueCollection parameters, CancellationToken ct)
        {
            try
            {
                await SetParametersAsync(device, userGroup, parameters, ct);
            }
            catch (VapixException)
            {
            }
        }

        /// <summary>Adds a new indexed group below <paramref name="parentGroup"/> from the template and returns its name (e.g. S3).</summary>
        public Task<string> AddParametersAsync(VapixDevice device, UserGroup userGroup, string parentGroup, string parameterTemplate, NameValueCollection parameters, CancellationToken ct)
        {
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            var prefix = parentGroup + ".";
            var letter = parameterTemplate.Substring(0, 1).ToUpperInvariant();
            var index = 0;
            while (simulated.GetParameters(new[] { $"{prefix}{letter}{index}" }).Count > 0)
            {
                index++;
            }

            var group = $"{letter}{index}";
            foreach (var name in parameters.AllKeys)
            {
                var relative = name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? name.Substring(prefix.Length) : name;
                var dot = relative.IndexOf('.');
                simulated.SetParameter(prefix + group + (dot >= 0 ? relative.Substring(dot) : "." + relative), parameters[name]);
            }

            return Task.FromResult(group);
        }

        public Task RemoveParametersAsync(VapixDevice device, UserGroup userGroup, IList<string> parameters, CancellationToken ct)
        {
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Admin);
            foreach (var parameter in simulated.GetParameters(parameters))
            {
                simulated.RemoveParameter(parameter.Key);
            }

            return Task.CompletedTask;
        }

        public Task<ParameterTree> GetParameterDefinitionsAsync(VapixDevice device, UserGroup userGroup, string filter, CancellationToken ct)
            => GetParameterDefinitionsAsync(device, userGroup, string.IsNullOrEmpty(filter) ? new List<string>() : filter.Split(',').ToList(), ct); // a filter lists names or groups, comma-separated

        public Task<ParameterTree> GetParameterDefinitionsAsync(VapixDevice device, UserGroup userGroup, IReadOnlyList<string> parameters, CancellationToken ct)
        {
            var simulated = SimulatedDevices.Authorize(device, UserGroup.Viewer);
            var definitions = simulated.GetParameters(parameters).Select(p => ParameterDefinition.FromValue(p.Key, p.Value, simulated.GetParameterOptions(p.Key))).ToList();
            return Task.FromResult(new ParameterTree(simulated.Firmware, definitions));
        }
    }
}
