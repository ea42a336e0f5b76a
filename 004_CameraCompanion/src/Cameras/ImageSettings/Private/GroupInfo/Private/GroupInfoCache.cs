/*
 * Holds a fixed list of group-info objects and looks one up by its runtime type.
 */
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.Cameras.ImageSettings.Private.GroupInfo.Private
{
    internal class GroupInfoCache : IGroupInfoCache
    {
        private readonly IEnumerable<IGroupInfo> groupInfoList;

        public GroupInfoCache(IEnumerable<IGroupInfo> groupInfoList)
        {
            // ToList copies the sequence once, so a lazy source is not enumerated again on each
            // lookup.
            this.groupInfoList = groupInfoList.ToList();
        }

        /// <summary>
        /// Returns null when nothing matches; if two entries are assignable to T, SingleOrDefault
        /// throws InvalidOperationException.
        /// </summary>
        public T GetInfo<T>() where T : class, IGroupInfo =>
            groupInfoList.SingleOrDefault(g => g is T) as T;
    }
}
