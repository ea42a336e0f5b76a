/*
 * Exposes an estimated storage amount per day, in kilobytes.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate
{
    internal interface IStorageEstimateViewModel : IViewModelBase
    {
        double EstimatedStoragePerDayInKilobytes { get; }
    }
}
