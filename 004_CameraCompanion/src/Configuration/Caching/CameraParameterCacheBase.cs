/*
 * Fills a per-camera cache from raw parameter responses. The parser supplies the parameter names
 * to request for a video source, then turns the returned name/value collection into T. The result
 * is published through CacheBase under the CameraId.
 */
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace CameraCompanion.Configuration.Caching
{
    public abstract class CameraParameterCacheBase<T> : CameraCacheBase<T>, ICameraParameterCache
    {
        private readonly ICameraParameterParser<T> parameterParser;
        
        protected CameraParameterCacheBase(ICameraParameterParser<T> parameterParser)
        {
            this.parameterParser = parameterParser;
        }

        public IReadOnlyList<string> GetRequestParameters(uint videoSourceIndex) => parameterParser.GetRequestParameters(videoSourceIndex);

        public void UpdateCachedValue(CameraId cameraId, NameValueCollection parameters, uint videoSourceIndex)
        {
            parameters.RequiresNotNull(nameof(parameters));
            // The parser receives the same videoSourceIndex that was used to build the request
            // list, so values are read for that source.
            var cachedValue = parameterParser.ParseValue(parameters, videoSourceIndex);
            UpdateCachedValue(cameraId, cachedValue);
        }
    }
}
