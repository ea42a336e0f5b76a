/*
 * Fetches a VapixDevice's API descriptions asynchronously and cancellably, so they can answer
 * HasApi queries.
 */
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;

namespace CameraCompanion.Devices.Api.Private
{
    internal interface IApiDescriptionsRetriever
    {
        Task<IApiDescriptions> GetAsync(VapixDevice vapixDevice, CancellationToken ct);
    }
}
