/*
 * Declares asynchronous lookup of stream profiles for an NVR serial number, returned as an
 * enumerable.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Configuration.Caching.Nvr
{
    internal interface INvrStreamProfilesCache
    {
        Task<IEnumerable<StreamProfile>> GetAsync(string serialNumber);
    }
}
