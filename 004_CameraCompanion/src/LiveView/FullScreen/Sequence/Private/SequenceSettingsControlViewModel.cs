/*
 * Exposes the sequence item duration setting for binding, reading and writing straight through to
 * it, along with the localized label text. The duration is the number of seconds SequenceTimer
 * waits between switches.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Properties;

namespace CameraCompanion.LiveView.FullScreen.Sequence.Private
{
    internal class SequenceSettingsControlViewModel : ViewModelBase
    {
        private readonly ISequenceItemDurationSetting sequenceItemDurationSetting;

        public SequenceSettingsControlViewModel(ISequenceItemDurationSetting sequenceItemDurationSetting) => this.sequenceItemDurationSetting = sequenceItemDurationSetting;

        public int SequenceItemDuration
        {
            get => sequenceItemDurationSetting.Value;
            set => sequenceItemDurationSetting.Value = value;
        }

        public static string SequenceSpeedMessage => Resources.CustomizeControlViewModel_SequenceSpeed;
    }
}
