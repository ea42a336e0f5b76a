/*
 * Fills a per-camera cache from a parsed parameter tree rather than flat name/value pairs. The
 * parser names the paths to read for a video source, then converts the tree into T, which is
 * published under the CameraId.
 */
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using System.Collections.Generic;

namespace CameraCompanion.Configuration.Caching
{
    public abstract class ParameterTreeCameraCacheBase<T> : CameraCacheBase<T>, IParameterTreeCameraCache
    {
        private readonly ICameraParameterTreeParser<T> parser;
        protected ParameterTreeCameraCacheBase(ICameraParameterTreeParser<T> parser)
        {
            this.parser = parser;
        }

        public IReadOnlyList<string> GetParameterPaths(uint videoSourceIndex) => parser.GetParameterPaths(videoSourceIndex);

        public void UpdateCachedValue(CameraId cameraId, Axis.Vapix.Param.ParameterDefinitions.ParameterTree parameterTree, uint videoSourceIndex)
        {
            parameterTree.RequiresNotNull(nameof(parameterTree));
            // The parser reads only the values for videoSourceIndex, matching the paths that
            // GetParameterPaths returned for that index.
            var cachedValue = parser.ParseValue(parameterTree, videoSourceIndex);
            UpdateCachedValue(cameraId, cachedValue);
        }
    }
}
