/*
 * Builds a description string for a StreamProfile.
 */
namespace CameraCompanion.Media.StreamProfiles
{
    internal interface IProfileDescriptionBuilder
    {
        string GetProfileDescription(StreamProfile streamProfile);
    }
}
