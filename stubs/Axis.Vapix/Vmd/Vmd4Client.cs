// Stand-in for the maker's Axis.Vapix.Vmd API: answers from the simulated device's stored VMD 4 JSON.
namespace Axis.Vapix.Vmd
{
    using System.Threading;
    using System.Threading.Tasks;
    using Newtonsoft.Json;

    public class Vmd4Client : IVmd4Client
    {
        public async Task<Vmd4Configuration> GetConfigurationAsync(VapixDevice device, CancellationToken ct)
            => JsonConvert.DeserializeObject<Vmd4Configuration>(await GetPlainConfigurationAsync(device, ct));

        public Task<string> GetPlainConfigurationAsync(VapixDevice device, CancellationToken ct)
            => Task.FromResult(SimulatedVmd.Of(device, UserGroup.Operator).Vmd4Json);

        public Task SetConfigurationAsync(VapixDevice device, Vmd4Configuration configuration, CancellationToken ct)
            => SetPlainConfigurationAsync(device, JsonConvert.SerializeObject(configuration), ct);

        public Task SetPlainConfigurationAsync(VapixDevice device, string configuration, CancellationToken ct)
        {
            try
            {
                JsonConvert.DeserializeObject<Vmd4Configuration>(configuration);
            }
            catch (JsonException e)
            {
                throw new VapixProtocolException("Invalid VMD configuration: " + e.Message);
            }

            SimulatedVmd.Of(device, UserGroup.Admin).Vmd4Json = configuration;
            return Task.CompletedTask;
        }
    }
}
