using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private.DoorStation
{
    /// <summary>
    /// Door station settings; the pulse time should stay within the minimum and maximum the dialog
    /// exposes.
    /// </summary>
    internal interface IDoorStationSettingsDialogViewModel : IExtendedDialogViewModelBase
    {
        /// <summary>
        /// Gets or sets the pulse, or hold, time in seconds.
        /// </summary>
        uint PulseTimeInSeconds { get; set; }

        /// <summary>
        /// The limits are int while the pulse time is uint, so compare them with care.
        /// </summary>
        int MaxAllowedPulseTimeSeconds { get; }

        int MinAllowedPulseTimeSeconds { get; }
    }
}
