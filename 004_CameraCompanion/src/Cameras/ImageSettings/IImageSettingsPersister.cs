/*
 * Writes a set of named parameter values to a camera asynchronously, cancellable by token.
 */
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras.ImageSettings
{
    public interface IImageSettingsPersister
    {
        Task SetParametersAsync(Camera camera, NameValueCollection parameters, CancellationToken ct);
    }
}
