/*
 * Exposes a single read-only bitrate value as a double.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate
{
    internal interface IBitrateViewModel : IViewModelBase
    {
        double Bitrate { get; }
    }
}
