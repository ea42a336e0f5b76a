using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.Wrappers.Connect.Private
{
    /// <summary>
    /// Picks the strongest of several access levels; the enum is ordered from Unknown to Administrator.
    /// </summary>
    internal static class UserAccessLevelHelper
    {
        public static UserAccessLevel GetHighestAccessLevel(IEnumerable<UserAccessLevel> accessLevels)
            => accessLevels.DefaultIfEmpty(UserAccessLevel.Unknown).Max();
    }
}
