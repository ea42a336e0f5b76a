/*
 * Carries the inputs for building a group of image settings: device info, image and image source
 * indexes, the parameter tree and the group info cache. All values are fixed at construction. Only
 * deviceInfo and parameterTree are checked for null; the cache is stored as given.
 */
using Axis.Core.Contracts;
using Axis.Vapix.Param.ParameterDefinitions;
using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo;
using CameraCompanion.Devices;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal class ImageSettingsGroupParameters
    {
        public ImageSettingsGroupParameters(
            DeviceInfo deviceInfo,
            ImageIndex imageIndex,
            ImageSourceIndex imageSourceIndex,
            ParameterTree parameterTree,
            IGroupInfoCache groupInfoCache)
        {
            deviceInfo.RequiresNotNull(nameof(deviceInfo));
            parameterTree.RequiresNotNull(nameof(parameterTree));

            DeviceInfo = deviceInfo;
            ImageIndex = imageIndex;
            ImageSourceIndex = imageSourceIndex;
            ParameterTree = parameterTree;
            GroupInfoCache = groupInfoCache;
        }

        public DeviceInfo DeviceInfo { get; }
        public ImageIndex ImageIndex { get; }
        public ImageSourceIndex ImageSourceIndex { get; }
        public ParameterTree ParameterTree { get; }
        public IGroupInfoCache GroupInfoCache { get; }
    }
}
