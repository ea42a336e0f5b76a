/*
 * Parses one settings group from a parameter tree for a given image and image source, using group
 * info; it is covariant in its result.
 */
using Axis.Vapix.Param.ParameterDefinitions;
using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal interface IImageSettingsGroupParser<out T>
    {
        T Parse(ParameterTree parameterTree, ImageIndex imageIndex, ImageSourceIndex imageSourceIndex, IGroupInfoCache groupInfoCache);
    }
}
