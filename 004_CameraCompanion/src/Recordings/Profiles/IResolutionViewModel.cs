/*
 * Selectable resolution entry with its Resolution, a display string and a nullable native flag.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Recordings.Profiles
{
    internal interface IResolutionViewModel : ISelectable
    {
        Resolution Resolution { get; }
        string ResolutionString { get; }
        bool? IsNativeResolution { get; }
    }
}
