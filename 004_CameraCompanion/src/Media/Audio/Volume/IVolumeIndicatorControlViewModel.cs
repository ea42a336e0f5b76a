using System.ComponentModel;
using System.Windows.Input;
using Axis.UI.Mvvm;

namespace CameraCompanion.Media.Audio.Volume
{
    /// <summary>
    /// The view model for the <see cref="AudioVolumeIndicator"/>.
    /// </summary>
    internal interface IVolumeIndicatorControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Whether the audio is muted.
        /// </summary>
        bool IsMuted { get; }

        /// <summary>
        /// The volume, from 0 to 100, of the audio.
        /// </summary>
        int Volume { get; set; }

        /// <summary>
        /// Toggles the mute status of the audio.
        /// </summary>
        ICommand MuteCommand { get;}
    }
}
