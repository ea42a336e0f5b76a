// Stand-in for the maker's Axis.Vapix device API: reads a device's lens (radial distortion) parameters.
namespace Axis.Vapix.LensParameters
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface ILensParamClient
    {
        Task<LensParam> GetLensParamAsync(VapixDevice device, CancellationToken ct);
    }
}
