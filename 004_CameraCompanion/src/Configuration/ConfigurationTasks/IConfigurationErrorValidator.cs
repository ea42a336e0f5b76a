/*
 * Declares asynchronous stream profile checks on a VAPIX camera. They cover a profile name,
 * default profiles missing from a given list, and the profile an action rule uses.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Vapix.ActionRules;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
    public interface IConfigurationErrorValidator
    {
        Task<bool> IsValidStreamProfileNameAsync(VapixCamera vapixCamera, string profileName);

        Task<bool> IsDefaultStreamProfilesMissingAsync(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles);

        Task<bool> IsUsingValidStreamProfileAsync(VapixCamera camera, ActionRule actionRule);
    }
}
