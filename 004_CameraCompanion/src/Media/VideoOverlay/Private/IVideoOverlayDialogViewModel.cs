/*
 * Dialog view model for video overlay settings. It holds on/off switches for the overlay text and
 * the date and time, the text itself, lists of time and date formats with the selected ones, and
 * the overlay settings.
 */
namespace CameraCompanion.Media.VideoOverlay.Private
{
    using System.Collections.Generic;

    using Axis.UI.Mvvm;

    using JetBrains.Annotations;

    [PublicAPI]
    internal interface IVideoOverlayDialogViewModel : IExtendedDialogViewModelBase, IDialogViewModelBase
    {
        bool ShowOverlayText { get; set; }

        string OverlayText { get; set; }

        bool ShowDateAndTime { get; set; }

        IEnumerable<OverlayTimeFormat> TimeFormats { get; }

        IEnumerable<string> DateFormats { get; }

        OverlayTimeFormat SelectedTimeFormat { get; set; }

        string SelectedDateFormat { get; set; }

        /// <summary>
        /// Read-only, unlike the editable fields above.
        /// </summary>
        OverlaySettings OverlaySettings { get; }
    }
}
