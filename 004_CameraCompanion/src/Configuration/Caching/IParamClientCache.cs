/*
 * Declares a cache, extending ICache, that lists request parameters per video source index and
 * stores parameter responses per camera.
 */
using CameraCompanion.Cameras;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace CameraCompanion.Configuration.Caching
{
    public interface IParamClientCache : ICache
    {
        IReadOnlyList<string> GetRequestParameters(int videoSourceIndex);
        void UpdateCachedValue(CameraId cameraId, NameValueCollection parameters, int videoSourceIndex);
    }
}
