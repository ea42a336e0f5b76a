/*
 * Holds the editable resolution and frame-rate choices for a high and a low stream profile, and
 * reports every selection change to an observer. The constructor builds child view models for
 * frame rate, bitrate, storage estimate and multistreaming, subscribes to their changes, and then
 * fills both resolution lists. The low list only offers resolutions whose aspect ratio matches the
 * selected high resolution, so changing the high aspect ratio rebuilds it. Each change sends a
 * ProfileData with the relevant resolution and frame rate to the observer. OnUnloaded detaches the
 * list handlers and completes the observer. GetNewHighStreamProfile and GetNewLowStreamProfile
 * derive updated profiles from the originals.
 */
using Axis.Core.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using Axis.UI.Mvvm;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate;
using CameraCompanion.Recordings.Profiles.Settings.Private.FrameRate;
using CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    internal class ProfileSettingsControlViewModel : ViewModelBase, IProfileSettingsControlViewModel
    {
        /// <summary>
        /// Upper bound for the low stream's frame rate; GetLowFrameRate replaces anything outside
        /// 1–9 with this value.
        /// </summary>
        private const int MaxLowFrameRate = 10;
        private readonly IEnumerable<Resolution> supportedResolutions;
        private readonly IProfileSettingsObserver profileSettingsObserver;
        private readonly Func<Resolution, IResolutionViewModel> resolutionViewModelProvider;
        private readonly StreamProfile highStreamProfile;
        private readonly StreamProfile lowStreamProfile;
        /// <summary>
        /// Aspect ratio that the low list was last built for; compared against the current high
        /// selection to decide whether the low list must be rebuilt.
        /// </summary>
        private AspectRatio lastSelectedAspectRatio;


        public ProfileSettingsControlViewModel(
            ProfileSettingsControlViewModelParameters parameters,
            IProfileSettingsObserver profileSettingsObserver,
            IFrameRateViewModelFactory frameRateViewModelFactory,
            Func<Resolution, IResolutionViewModel> resolutionViewModelProvider,
            Func<VideoId, IBitrateViewModel> bitrateViewModelProvider,
            Func<VideoId, IStorageEstimateViewModel> storageEstimateProvider,
            Func<MultistreamingControlViewModelParameters, IMultistreamingControlViewModel> multProvider)
        {
            Parameter.RequiresNotNull(parameters);

            this.profileSettingsObserver = profileSettingsObserver;
            this.resolutionViewModelProvider = resolutionViewModelProvider;
            HighResolutions = new SelectableCollection<IResolutionViewModel>();
            LowResolutions = new SelectableCollection<IResolutionViewModel>();

            supportedResolutions = parameters.SupportedResolutions;

            // The low frame rate is clamped before the view model is created, so the low stream
            // never starts above MaxLowFrameRate.
            LowFrameRateViewModel = frameRateViewModelFactory.CreateLowFrameRateViewModel(GetLowFrameRate(parameters.LowStreamProfile.FrameRate));
            HighFrameRateViewModel = frameRateViewModelFactory.CreateHighFrameRateViewModel(parameters.HighStreamProfile.FrameRate, parameters.IsSultanDevice);
            // Any property change on a frame-rate view model is forwarded to the observer together
            // with the matching selected resolution.
            LowFrameRateViewModel.PropertyChanged += (sender, e) => OnLowFrameRateChanged(LowFrameRateViewModel.GetFrameRate());
            HighFrameRateViewModel.PropertyChanged += (sender, e) => OnHighFrameRateChanged(HighFrameRateViewModel.GetFrameRate());
            highStreamProfile = parameters.HighStreamProfile;
            lowStreamProfile = parameters.LowStreamProfile;
            HighBitrateViewModel = bitrateViewModelProvider(parameters.HighVideoId);
            LowBitrateViewModel = bitrateViewModelProvider(parameters.LowVideoId);
            HighStorageEstimateViewModel = storageEstimateProvider(parameters.HighVideoId);
            LowStorageEstimateViewModel = storageEstimateProvider(parameters.LowVideoId);

            // Handlers are attached before InitializeResolutions runs, which fills and selects
            // both lists.
            HighResolutions.SelectionChanged += OnSelectedHighResolutionChanged;
            LowResolutions.SelectionChanged += OnSelectedLowResolutionChanged;
            // Multistreaming is seeded with the high profile's resolution, not the low one.
            MultistreamingControlViewModel = multProvider(new MultistreamingControlViewModelParameters(parameters.IsMultistreamingEnabled, parameters.HighStreamProfile.VideoResolution));
            InitializeResolutions();
        }

        public SelectableCollection<IResolutionViewModel> HighResolutions { get; }

        public SelectableCollection<IResolutionViewModel> LowResolutions { get; }

        /// <summary>
        /// Requires at least one selected item; First throws if the list has no selection.
        /// </summary>
        public IResolutionViewModel SelectedHighResolution => HighResolutions.First(resolution => resolution.IsSelected);

        public IResolutionViewModel SelectedLowResolution => LowResolutions.First(resolution => resolution.IsSelected);

        public IFrameRateViewModel HighFrameRateViewModel { get => Get<IFrameRateViewModel>(); private set => Set(value); }

        public IFrameRateViewModel LowFrameRateViewModel { get => Get<IFrameRateViewModel>(); private set => Set(value); }

        public IBitrateViewModel HighBitrateViewModel { get => Get<IBitrateViewModel>(); private set => Set(value); }

        public IBitrateViewModel LowBitrateViewModel { get => Get<IBitrateViewModel>(); private set => Set(value); }

        public IStorageEstimateViewModel HighStorageEstimateViewModel { get => Get<IStorageEstimateViewModel>(); private set => Set(value); }

        public IStorageEstimateViewModel LowStorageEstimateViewModel { get => Get<IStorageEstimateViewModel>(); private set => Set(value); }

        public IMultistreamingControlViewModel MultistreamingControlViewModel { get; }

        /// <summary>
        /// Derived live from the high selection, so it changes as soon as a new high resolution is
        /// selected.
        /// </summary>
        private AspectRatio CurrentAspectRatio =>
            SelectedHighResolution.Resolution.AspectRatio;

        public override void OnUnloaded()
        {
            HighResolutions.SelectionChanged -= OnSelectedHighResolutionChanged;
            LowResolutions.SelectionChanged -= OnSelectedLowResolutionChanged;
            profileSettingsObserver.OnCompleted();
            base.OnUnloaded();
        }

        /// <summary>
        /// The profile captured at construction is the base each time, so the result reflects only
        /// the current selection and frame rate.
        /// </summary>
        public StreamProfile GetNewHighStreamProfile() =>
            CreateStreamProfile(highStreamProfile, SelectedHighResolution.Resolution, HighFrameRateViewModel.GetFrameRate());

        public StreamProfile GetNewLowStreamProfile() =>
            CreateStreamProfile(lowStreamProfile, SelectedLowResolution.Resolution, LowFrameRateViewModel.GetFrameRate());

        private static int GetLowFrameRate(int frameRate)
        {
            // For example, 5 stays 5, while 0, -3, 10 and 30 all become 10.
            return frameRate > 0 && frameRate < MaxLowFrameRate ? frameRate : MaxLowFrameRate;
        }

        private static StreamProfile CreateStreamProfile(StreamProfile streamProfile, Resolution resolution, int frameRate)
        {
            // The GOP length is recomputed from the new frame rate only if the original profile
            // had one; a null GOP length stays null.
            StreamProfile newStreamProfile = streamProfile
                .With(videoResolution: resolution)
                .With(frameRate: frameRate)
                .With(gopLength: streamProfile.GopLength != null ? VideoKeyFrameIntervalCalculator.GetVideoKeyFrameInterval(frameRate) : (int?)null);
            return newStreamProfile;
        }

        private void OnSelectedHighResolutionChanged(object sender, SelectionStateChangedEventArgs e)
        {
            // Only Select actions count, so the observer hears about newly chosen resolutions and
            // not other selection-state changes.
            if (e.Action != SelectionAction.Select)
            {
                return;
            }

            // The low list is rebuilt before lastSelectedAspectRatio is updated, because the
            // fallback in UpdateLowResolutions filters by the old ratio.
            if (lastSelectedAspectRatio != CurrentAspectRatio)
            {
                UpdateLowResolutions();
                lastSelectedAspectRatio = CurrentAspectRatio;
            }
            profileSettingsObserver.OnNext(new ProfileData(SelectedHighResolution.Resolution, HighFrameRateViewModel.GetFrameRate()));
        }

        private void OnSelectedLowResolutionChanged(object sender, SelectionStateChangedEventArgs e)
        {
            if (e.Action != SelectionAction.Select)
            {
                return;
            }

            profileSettingsObserver.OnNext(new ProfileData(SelectedLowResolution.Resolution, LowFrameRateViewModel.GetFrameRate()));
        }

        private void InitializeResolutions()
        {
            // Seeded first because AddLowResolutions filters by it and the high selection handler
            // compares against it.
            lastSelectedAspectRatio = highStreamProfile.VideoResolution.AspectRatio;
            AddHighResolutions();
            // The high list is filled and selected before the low list, since low resolutions
            // depend on the high aspect ratio.
            SetSelectedResolution(HighResolutions, new HighResolution(highStreamProfile.VideoResolution));
            AddLowResolutions();
            SetSelectedResolution(LowResolutions, new LowResolution(lowStreamProfile.VideoResolution));
        }

        private void AddHighResolutions()
        {
            // Both lists are sorted largest first, by width and then by height, e.g. 1920x1080
            // before 1280x720.
            HighResolutions.AddRange(supportedResolutions
                .Where(resolution => resolution.IsHigh)
                .OrderByDescending(resolution => resolution.Width)
                .ThenByDescending(resolution => resolution.Height)
                .Select(resolution => resolutionViewModelProvider(resolution)));
        }

        private void AddLowResolutions()
        {
            LowResolutions.AddRange(supportedResolutions
                .Where(resolution => resolution.IsLow)
                .Where(resolution => resolution.AspectRatio == lastSelectedAspectRatio)
                .OrderByDescending(resolution => resolution.Width)
                .ThenByDescending(resolution => resolution.Height)
                .Select(resolution => resolutionViewModelProvider(resolution)));
        }

        private void SetSelectedResolution(ICollection<IResolutionViewModel> resolutions, Resolution streamProfileResolution)
        {
            // If the profile's resolution is not among the offered ones, a view model for it is
            // added to the end of the list so the current setting can still be shown as selected.
            IResolutionViewModel resolutionViewModel = resolutions.FirstOrDefault(resolution => resolution.Resolution.Equals(streamProfileResolution));

            if (resolutionViewModel == null)
            {
                resolutionViewModel = resolutionViewModelProvider(streamProfileResolution);
                resolutions.Add(resolutionViewModel);
            }

            resolutionViewModel.IsSelected = true;
            // Selection and derived properties change together here, so every property is
            // announced rather than a chosen few.
            NotifyAllPropertiesChanged();
        }

        private void UpdateLowResolutions()
        {
            // Rebuilt from scratch, which drops any earlier selection and any resolution added by
            // SetSelectedResolution.
            LowResolutions.Clear();
            LowResolutions.AddRange(
                supportedResolutions
                    .Where(resolution => resolution.IsLow)
                    .Where(resolution => resolution.AspectRatio == CurrentAspectRatio)
                    .OrderByDescending(resolution => resolution.Width)
                    .ThenByDescending(resolution => resolution.Height)
                    .Select(resolution => resolutionViewModelProvider(resolution)));
            // When no low resolution matches the new aspect ratio, the list falls back to
            // resolutions matching the previous ratio, still held in lastSelectedAspectRatio.
            if (!LowResolutions.Any())
            {
                AddLowResolutions();
            }

            // The largest entry becomes the new low selection, since the list is sorted in
            // descending order.
            LowResolutions.First().IsSelected = true;
            NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// Reads the frame rate from the view model again rather than using the argument, so both
        /// paths report the same value.
        /// </summary>
        private void OnLowFrameRateChanged(int frameRate)
        {
            profileSettingsObserver.OnNext(new ProfileData(SelectedLowResolution.Resolution, LowFrameRateViewModel.GetFrameRate()));
        }
        private void OnHighFrameRateChanged(int frameRate)
        {
            profileSettingsObserver.OnNext(new ProfileData(SelectedHighResolution.Resolution, HighFrameRateViewModel.GetFrameRate()));
        }
    }
}
