/*
 * Retrieves one group info object for a camera asynchronously.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Cameras.ImageSettings.Private.GroupInfo
{
    internal interface IGroupInfoRetriever
    {
        Task<IGroupInfo> RetrieveInfoAsync(Camera camera);
    }
}
