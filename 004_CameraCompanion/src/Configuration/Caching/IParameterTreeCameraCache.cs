/*
 * Declares a camera cache fed by parameter trees. It lists paths per video source and takes a tree
 * to update one camera's value.
 */
using System.Collections.Generic;
using Axis.Vapix.Param.ParameterDefinitions;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Caching
{
    public interface IParameterTreeCameraCache : ICameraCache, ICache<CameraId>
    {
        IReadOnlyList<string> GetParameterPaths(uint videoSourceIndex);

        void UpdateCachedValue(CameraId cameraId, ParameterTree parameterTree, uint videoSourceIndex);
    }
}
