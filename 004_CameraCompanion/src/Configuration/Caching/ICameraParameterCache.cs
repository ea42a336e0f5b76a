/*
 * Declares a camera cache fed by name-value parameters. It lists the parameters to request per
 * video source and accepts a collection to update one camera's value for a video source.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Caching
{
    public interface ICameraParameterCache : ICameraCache, ICache<CameraId>
    {
        IReadOnlyList<string> GetRequestParameters(uint videoSourceIndex);

        void UpdateCachedValue(CameraId cameraId, NameValueCollection parameters, uint videoSourceIndex);
    }
}
