/*
 * Declares a cancellable asynchronous repair of one camera's configuration error.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
    public interface IConfigurationErrorRepairer
    {
        Task RepairConfigurationErrorAsync(Camera camera, CancellationToken ct);
    }
}
