/*
 * Declares a serial-keyed device cache whose request parameter list takes no video source. It is
 * updated from a name-value collection.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace CameraCompanion.Configuration.Caching
{
    public interface IDeviceParameterCache : IDeviceCache, ICache<string>
    {
        IReadOnlyList<string> RequestParameters { get; }

        void UpdateCachedValue(string serialNumber, NameValueCollection parameters);
    }
}
