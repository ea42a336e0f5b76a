using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Recordings.Profiles
{
    /// <summary>
    /// View model representing a resolution item in a combo box.
    /// </summary>
    internal class ResolutionViewModel : SelectableItemViewModelBase, IResolutionViewModel
    {
        /// <summary>
        /// Creates a new <see cref="ResolutionViewModel"/> instance.
        /// </summary>
        /// <param name="resolution">The resolution.</param>
        public ResolutionViewModel(Resolution resolution)
        {
            Parameter.RequiresNotNull(resolution);
            // An unknown resolution is rejected, so every item built from this class has a
            // displayable resolution.
            Parameter.Requires(resolution != Resolution.UnknownResolution);

            Resolution = resolution;
        }

        /// <summary>
        /// Gets the resolution.
        /// </summary>
        public Resolution Resolution
        {
            get;
        }

        /// <summary>
        /// Gets a readable string with the resolution.
        /// </summary>
        public string ResolutionString => Resolution.ToDisplayString();

        /// <summary>
        /// Gets a value indicating whether resolution is native or not.
        /// </summary>
        public bool? IsNativeResolution => Resolution.IsNative;

        /// <inheritdoc cref="object.ToString"/>
        public override string ToString()
        {
            // ToString returns the raw resolution text, not the display string, so a bound list
            // without an item template shows that raw form.
            return Resolution.ToString();
        }
    }
}
