/*
 * Video settings dialog contract that exposes multistreaming support and state, its visibility, a
 * tooltip text, and builders for new high and low stream profiles.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Media.StreamProfiles;
using System.Windows;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    internal interface IVideoSettingsDialogViewModel : IExtendedDialogViewModelBase
    {
        bool IsMultistreamingEnabled { get; }
        bool IsMultistreamingSupported { get; }
        string ShowHideSettingsTooltip { get; }
        Visibility MultistreamingVisibility { get; }
        StreamProfile GetNewHighStreamProfile();
        StreamProfile GetNewLowStreamProfile();
    }
}
