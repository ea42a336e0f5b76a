/*
 * View model with two flags: whether multistreaming is enabled, and whether the selected high
 * resolution is large enough for multistreaming. Both flags start from the parameters object. Once
 * OnLoaded runs, it listens to profile-settings updates and recomputes the second flag from each
 * update that carries a high resolution.
 */
using System;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo;
using System.Reactive.Linq;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    internal class MultistreamingControlViewModel : ViewModelBase, IMultistreamingControlViewModel
    {
        private readonly IObservableProfileSettings observableProfileSettings;

        public MultistreamingControlViewModel(
            MultistreamingControlViewModelParameters parameters,
            IObservableProfileSettings observableProfileSettings)
        {
            Parameter.RequiresNotNull(parameters);

            this.observableProfileSettings = observableProfileSettings;
            IsMultistreamingEnabled = parameters.IsMultistreamingEnabled;
            // The starting value comes from the high resolution given at construction, before any
            // settings update arrives.
            IsSelectedResolutionHighEnoughForMultistream = parameters.SelectedHighResolution.IsHighEnoughForMultistream;
        }

        public bool IsMultistreamingEnabled
        {
            get { return Get<bool>();}
            set { Set(value); }
        }

        public bool IsSelectedResolutionHighEnoughForMultistream
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // The filter drops updates whose resolution is low, so selecting a low resolution
            // never changes the multistreaming suitability flag.
            observableProfileSettings
                .Where(profileData => profileData.Resolution.IsHigh)
                .Subscribe(profileData => NewHighResolutionSelected(profileData.Resolution));
        }

        private void NewHighResolutionSelected(Media.StreamProfiles.Resolutions.Resolution newHighResolution)
        {
            IsSelectedResolutionHighEnoughForMultistream = newHighResolution.IsHighEnoughForMultistream;
        }
    }
}
