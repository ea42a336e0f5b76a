// Stand-in for the maker's Axis.Vapix.Vmd API: answers from the simulated device's stored lite JSON.
namespace Axis.Vapix.Vmd
{
    using System.Threading;
    using System.Threading.Tasks;
    using Newtonsoft.Json;

    public class VmdLiteClient : IVmdLiteClient
    {
        public Task<VmdLiteConfiguration> GetConfigurationAsync(VapixDevice device, CancellationToken ct)
            => Task.FromResult(JsonConvert.DeserializeObject<VmdLiteConfiguration>(SimulatedVmd.Of(device, UserGroup.Operator).VmdLiteJson));

        public Task SetConfigurationAsync(VapixDevice device, VmdLiteConfiguration configuration, CancellationToken ct)
        {
            SimulatedVmd.Of(device, UserGroup.Admin).VmdLiteJson = JsonConvert.SerializeObject(configuration);
            return Task.CompletedTask;
        }
    }
}
