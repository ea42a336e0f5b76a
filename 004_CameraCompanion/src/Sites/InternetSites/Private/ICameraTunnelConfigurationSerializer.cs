/*
 * Pairs an asynchronous method that turns a stored camera's tunnel configuration into a string
 * with a parser that reads JSON into a CameraTunnelConfiguration.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Sites.InternetSites.Models;

namespace CameraCompanion.Sites.InternetSites.Private
{
    internal interface ICameraTunnelConfigurationSerializer
    {
        Task<string> TryGetSerializedConfigAsync(StoredCamera camera);
        CameraTunnelConfiguration TryParseTunnelConfig(string json);
    }
}
