// Stand-in for the maker's Axis.Vapix light control API: turns the light of a device on and off.
namespace Axis.Vapix.LightControl
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface ILightControlClient
    {
        Task TurnLightOnAsync(VapixDevice device, int lightLevel, CancellationToken ct);

        Task TurnLightOffAsync(VapixDevice device, CancellationToken ct);

        Task<bool> GetIsLightOnAsync(VapixDevice device, CancellationToken ct);
    }
}
