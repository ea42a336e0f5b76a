/*
 * Collects group information for a camera by running every registered retriever concurrently. The
 * results are wrapped in a cache built by the injected factory, and the work runs inside
 * Log.Context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Logging;
using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo;
using Common.Extensions;

namespace CameraCompanion.Cameras.ImageSettings.Private.GroupInfo.Private
{
    internal class GroupInfoService : IGroupInfoService
    {
        private readonly IEnumerable<IGroupInfoRetriever> groupInfoPlugins;
        private readonly Func<IEnumerable<IGroupInfo>, IGroupInfoCache>
            groupInfoCacheProvider;

        public GroupInfoService(
            IEnumerable<IGroupInfoRetriever> groupInfoPlugins,
            Func<IEnumerable<IGroupInfo>, IGroupInfoCache> groupInfoCacheProvider)
        {
            this.groupInfoPlugins = groupInfoPlugins;
            this.groupInfoCacheProvider = groupInfoCacheProvider;
        }

        public Task<IGroupInfoCache> GetGroupInfoCacheAsync(Camera camera)
        {
            async Task<IGroupInfoCache> GroupInfoCacheAsync()
            {
                Log.Info($"Retrieving group information for {camera.Device}.");
                // All retrievers are started before any is awaited. Results keep the retrievers'
                // order, and if any retriever throws, the await rethrows and no cache is built.
                var groupInfoList = await Task.WhenAll(
                    groupInfoPlugins.Select(g => g.RetrieveInfoAsync(camera)));
                return groupInfoCacheProvider(groupInfoList);
            }

            // The local async function is passed to Log.Context instead of being awaited directly,
            // and the task that call returns is handed back to the caller.
            return Log.Context(GroupInfoCacheAsync);
        }
    }
}
