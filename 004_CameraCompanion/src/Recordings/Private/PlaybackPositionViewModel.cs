/*
 * Shows the timeline service's current position as bindable text. PositionText is computed on
 * every read, and each timeline Tick raises change notification for all properties so that bound
 * views read it again.
 */
namespace CameraCompanion.Recordings.Private
{
    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.UI.Mvvm;
    using CameraCompanion.Recordings.Playback;

    [SingleInstance]
    internal class PlaybackPositionViewModel : ViewModelBase, IPlaybackPositionViewModel
    {
        private readonly ITimelineService timelineService;

        public PlaybackPositionViewModel(ITimelineService timelineService)
        {
            Parameter.RequiresNotNull(timelineService, nameof(timelineService));

            this.timelineService = timelineService;

            timelineService.Tick += this.TimelineServiceTick;
        }

        /// <summary>
        /// Position is converted to local time and then formatted with the current culture's long
        /// time pattern.
        /// </summary>
        public string PositionText => this.timelineService.Position.ToLocalTime().ToLongTimeString();

        private void TimelineServiceTick(object sender, TickEventArgs e)
        {
            this.NotifyAllPropertiesChanged();
        }
    }
}
