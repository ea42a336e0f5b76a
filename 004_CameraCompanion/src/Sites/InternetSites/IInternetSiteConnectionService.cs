/*
 * Declares getting an internet camera's connections as a sequence of separate tasks, each yielding
 * login connection info.
 */
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.InternetSites.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.InternetSites {
    public interface IInternetSiteConnectionService {
        IEnumerable<Task<LogInConnectionInfo>> GetConnections(InternetCamera camera, CancellationToken ct);
    }
}
