/*
 * Gives a camera's group info cache, obtained asynchronously.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Cameras.ImageSettings.Private.GroupInfo
{
    internal interface IGroupInfoService
    {
        Task<IGroupInfoCache> GetGroupInfoCacheAsync(Camera camera);
    }
}
