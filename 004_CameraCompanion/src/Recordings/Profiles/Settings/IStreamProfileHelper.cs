/*
 * Resolves high, low and action rule stream profiles asynchronously. One pair of overloads chooses
 * from supplied available profiles for a camera, and the other pair takes only a Camera. The
 * action rule variant also takes the rule.
 */
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    internal interface IStreamProfileHelper
    {
        Task<StreamProfile> GetHighStreamProfileAsync(IEnumerable<StreamProfile> availableProfiles, VapixCamera vapixCamera);
        Task<StreamProfile> GetLowStreamProfileAsync(IEnumerable<StreamProfile> availableProfiles, VapixCamera vapixCamera);
        Task<StreamProfile> GetHighStreamProfileAsync(Camera camera);
        Task<StreamProfile> GetLowStreamProfileAsync(Camera camera);
        Task<StreamProfile> GetActionRuleStreamProfileAsync(Camera camera, ActionRule actionRule);
    }
}
