/*
 * Immutable bundle of the initial multistreaming state and the selected high resolution, used to
 * seed the multistreaming control view model. The resolution is checked with
 * Parameter.RequiresNotNull.
 */
using Axis.Core.Contracts;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    internal class MultistreamingControlViewModelParameters
    {
        public MultistreamingControlViewModelParameters(
            bool isMultistreamingEnabled,
            Resolution selectedHighResolution)
        {
            Parameter.RequiresNotNull(selectedHighResolution);

            IsMultistreamingEnabled = isMultistreamingEnabled;
            SelectedHighResolution = selectedHighResolution;
        }

        public bool IsMultistreamingEnabled { get; }

        public Resolution SelectedHighResolution { get; }
    }
}
