/*
 * Names VAPIX parameter paths and keys for stream profiles: the sensor aspect ratio path, the
 * StreamProfile group and template names, and the StreamProfile.S name, description and parameters
 * paths. It also holds bare Name, Description and Parameters keys.
 */
namespace CameraCompanion.Media.StreamProfiles
{
    internal static class VapixParameters
    {
        internal const string NativeAspectRatio = "ImageSource.I0.Sensor.AspectRatio";
        internal const string StreamProfileGroup = "StreamProfile";
        internal const string StreamProfileTemplate = "streamprofile";

        internal const string AddStreamProfileNameParameter = "StreamProfile.S.Name";
        internal const string AddStreamProfileDescriptionParameter = "StreamProfile.S.Description";
        internal const string AddStreamProfileParametersParameter = "StreamProfile.S.Parameters";

        internal const string Name = "Name";
        internal const string Description = "Description";
        internal const string Parameters = "Parameters";
    }
}
