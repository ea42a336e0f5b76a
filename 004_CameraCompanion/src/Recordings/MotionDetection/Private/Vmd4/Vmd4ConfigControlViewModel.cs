/*
 * Edits a VMD4 motion detection configuration through a polygon overlay. OnLoaded copies the
 * include area and, if present, the first exclude area into the overlay, then subscribes to the
 * point-limit events; OnUnloaded removes those handlers. VmdConfiguration builds a fresh
 * configuration from the overlay's current polygons. The filter settings are copied unchanged from
 * the configuration received at construction. Exclude-area visibility is kept in step between this
 * view model and the overlay.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd4
{
    using Axis.Core.Contracts;
    using Axis.UI.Controls.PolygonOverlay;
    using Axis.UI.Mvvm;
    using MotionDetection.Vmd4;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Properties;

    internal class Vmd4ConfigControlViewModel
        : ViewModelBase,
          IVmd4ConfigControlViewModel
    {
        /// <summary>
        /// A square centred on the origin with corners at ±0.5. It is the exclude polygon used when
        /// the configuration has none, so the overlay still has a shape to show once the user turns
        /// the exclude area on.
        /// </summary>
        private static readonly IEnumerable<Point> DefaultExcludeArea = new List<Point>
        {
            new Point(-0.5, 0.5),
            new Point(0.5, 0.5),
            new Point(0.5, -0.5),
            new Point(-0.5, -0.5)
        };

        private readonly IViewService viewService;
        private readonly IPolygonOverlayControlViewModel polygonOverlayControlViewModel;
        /// <summary>
        /// The configuration received at construction. It supplies the initial polygons and all
        /// filter values, and is only read here.
        /// </summary>
        private readonly Vmd4Configuration vmd4Configuration;

        public Vmd4ConfigControlViewModel(
            Vmd4Configuration vmd4Configuration,
            IViewService viewService,
            IPolygonOverlayControlViewModel polygonOverlayControlViewModel)
        {
            Parameter.RequiresNotNull(vmd4Configuration, nameof(vmd4Configuration));
            this.vmd4Configuration = vmd4Configuration;
            this.viewService = viewService;
            this.polygonOverlayControlViewModel = polygonOverlayControlViewModel;
        }

        public IViewModelBase OverlayControlViewModel => this.polygonOverlayControlViewModel;

        public bool IsExcludeAreaVisible
        {
            get => Get<bool>();
            set
            {
                // The overlay flag is set before the property, because VmdConfiguration reads the
                // overlay's flag, not this property.
                this.polygonOverlayControlViewModel.IsExcludePolygonVisible = value;
                Set(value);
            }
        }

        public ICommand RemoveSelectedPointCommand => this.polygonOverlayControlViewModel.RemoveSelectedPointCommand;

        public IVmdConfiguration VmdConfiguration
        {
            get
            {
                // The list stays empty while the exclude area is hidden. Hiding it therefore drops
                // the exclude area from the result, even though the overlay still holds the
                // polygon.
                var excludeAreas = new List<IEnumerable<Point>>();
                if (this.polygonOverlayControlViewModel.IsExcludePolygonVisible)
                {
                    excludeAreas.Add(this.polygonOverlayControlViewModel.ExcludePolygon);
                }

                // The video source index is always 0, whatever index the original configuration
                // had.
                return new Vmd4Configuration(
                    this.polygonOverlayControlViewModel.IncludePolygon,
                    excludeAreas,
                    shortLivedObjectsTime: this.vmd4Configuration.ShortLivedObjectsTime,
                    smallObjectsHeight: this.vmd4Configuration.SmallObjectsHeight,
                    smallObjectsWidth: this.vmd4Configuration.SmallObjectsWidth,
                    swayingObjectsDistance: this.vmd4Configuration.SwayingObjectsDistance,
                    shortLivedObjectsFilterEnabled: this.vmd4Configuration.ShortLivedObjectsFilterEnabled,
                    smallObjectsFilterEnabled: this.vmd4Configuration.SmallObjectsFilterEnabled,
                    swayingObjectsFilterEnabled: this.vmd4Configuration.SwayingObjectsFilterEnabled,
                    videoSourceIndex: 0);
            }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // Example: with two stored exclude areas only the first is shown, and the second is
            // absent from later VmdConfiguration results. With none, the exclude area starts
            // hidden over the default square.
            IEnumerable<Point> includeArea = this.vmd4Configuration.DetectionArea;

            if (this.vmd4Configuration.ExcludeAreas.Any())
            {
                IEnumerable<Point> excludeArea = this.vmd4Configuration.ExcludeAreas.First();

                this.IsExcludeAreaVisible = true;
                this.polygonOverlayControlViewModel.InitializePolygons(includeArea, excludeArea);
            }
            else
            {
                this.IsExcludeAreaVisible = false;
                this.polygonOverlayControlViewModel.InitializePolygons(includeArea, DefaultExcludeArea);
            }

            // Handlers are attached after the polygons are initialized, so a limit event raised
            // during initialization reaches no handler here. Each OnLoaded needs a matching
            // OnUnloaded, or the messages would be shown twice.
            this.polygonOverlayControlViewModel.ReachedMaxPointLimit += this.ShowReachedMaxPointLimitMessage;
            this.polygonOverlayControlViewModel.ReachedMinPointLimit += this.ShowReachedMinPointLimitMessage;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            this.polygonOverlayControlViewModel.ReachedMaxPointLimit -= this.ShowReachedMaxPointLimitMessage;
            this.polygonOverlayControlViewModel.ReachedMinPointLimit -= this.ShowReachedMinPointLimitMessage;
        }

        private void ShowReachedMaxPointLimitMessage(object sender, EventArgs e)
        {
            // An information box with a single OK button; the same title is used for both limit
            // messages.
            this.viewService.ShowMessageBox(this, Resources.VmdDialog_MaximalNumberOfPoints, Resources.VmdDialog_Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void ShowReachedMinPointLimitMessage(object sender, EventArgs e)
        {
            this.viewService.ShowMessageBox(this, Resources.VmdDialog_MinimalNumberOfPoints, Resources.VmdDialog_Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
