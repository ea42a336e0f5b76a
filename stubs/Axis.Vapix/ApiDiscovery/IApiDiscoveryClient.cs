// Stand-in for the maker's Axis.Vapix API discovery: the APIs a simulated device offers. Cameras and
// door stations offer basic device information and param.cgi; recorders offer neither, but disk
// management when they have disks and network settings (1.9, switch ports with what is plugged in)
// when they have the NetworkSettings capability.
namespace Axis.Vapix.ApiDiscovery
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class ApiInformation
    {
        public ApiInformation(string id, string name, string version)
        {
            Id = id;
            Name = name;
            Version = version;
        }

        public string Id { get; }

        public string Name { get; }

        public string Version { get; }
    }

    public interface IApiDiscoveryClient
    {
        Task<IReadOnlyList<ApiInformation>> GetApiListAsync(VapixDevice device, CancellationToken ct);
    }

    public class ApiDiscoveryClient : IApiDiscoveryClient
    {
        public Task<IReadOnlyList<ApiInformation>> GetApiListAsync(VapixDevice device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var d = SimulatedDevices.Authorize(device);
            IReadOnlyList<ApiInformation> apis = d.ProductType == "Recorder"
                ? new[]
                    {
                        Disks.SimulatedDisks.Of(d).Any() ? new ApiInformation("disk-management", "Disk Management", "1.0") : null,
                        d.HasCapability("NetworkSettings") ? new ApiInformation("network-settings", "Network Settings", "1.9") : null,
                    }.Where(a => a != null).ToList()
                : new List<ApiInformation>
                {
                    new ApiInformation("api-discovery", "API Discovery Service", "1.0"),
                    new ApiInformation("basic-device-info", "Basic Device Information", "1.1"),
                    new ApiInformation("param-cgi", "Legacy Parameter Handling", "1.0"),
                };
            return Task.FromResult(apis);
        }
    }
}
