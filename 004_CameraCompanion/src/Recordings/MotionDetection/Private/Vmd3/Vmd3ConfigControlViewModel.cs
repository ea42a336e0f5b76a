/*
 * Lets the user edit a VMD3 configuration on a polygon overlay. On load, the overlay is seeded
 * with the detection area and the first exclude area. When there is no exclude area, a default
 * square is used and kept hidden. The point-limit events are wired to information message boxes on
 * load and unwired on unload. Reading VmdConfiguration turns the edited polygons back into a new
 * configuration. The object duration, size, distance and confirmation settings are copied
 * unchanged from the configuration passed in.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd3
{
    using CameraCompanion.Properties;
    using global::Axis.Core.Contracts;
    using Axis.UI.Controls.PolygonOverlay;
    using Axis.UI.Mvvm;
    using MotionDetection.Vmd3;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using PointF = System.Drawing.PointF;

    internal class Vmd3ConfigControlViewModel : ViewModelBase, IVmd3ConfigControlViewModel
    {
        /// <summary>
        /// A square centred on the origin, spanning -0.5 to 0.5 on both axes. The overlay gets it
        /// as the exclude polygon when the configuration has none, so it always receives two
        /// polygons.
        /// </summary>
        private static readonly List<Point> DefaultExcludeArea = new List<Point>
        {
            new Point(-0.5, 0.5),
            new Point(0.5, 0.5),
            new Point(0.5, -0.5),
            new Point(-0.5, -0.5)
        };

        private readonly IViewService viewService;
        private readonly IPolygonOverlayControlViewModel polygonOverlayControlViewModel;

        /// <summary>
        /// Only read, never changed here. It supplies the starting polygons and every non-area
        /// setting for the rebuilt configuration.
        /// </summary>
        private readonly Vmd3Configuration vmd3Configuration;

        public Vmd3ConfigControlViewModel(
            Vmd3Configuration vmd3Configuration,
            IViewService viewService,
            IPolygonOverlayControlViewModel polygonOverlayControlViewModel)
        {
            // Only the configuration is checked for null; the view service and overlay are stored
            // as given.
            Parameter.RequiresNotNull(vmd3Configuration);

            this.vmd3Configuration = vmd3Configuration;
            this.viewService = viewService;
            this.polygonOverlayControlViewModel = polygonOverlayControlViewModel;
        }

        public IViewModelBase OverlayControlViewModel => this.polygonOverlayControlViewModel;

        public bool IsExcludeAreaVisible
        {
            get => this.Get<bool>();
            // The overlay's visibility flag is updated before the property bag, so this property
            // and the overlay agree whenever it is set through here.
            set
            {
                this.polygonOverlayControlViewModel.IsExcludePolygonVisible = value;
                this.Set(value);
            }
        }

        public ICommand RemoveSelectedPointCommand => this.polygonOverlayControlViewModel.RemoveSelectedPointCommand;

        public IVmdConfiguration VmdConfiguration
        {
            // A new configuration is built on every read. The exclude list is empty when the
            // exclude polygon is hidden, and otherwise holds exactly one polygon.
            get
            {
                var excludeAreaPoints = new List<IEnumerable<PointF>>();
                if (this.polygonOverlayControlViewModel.IsExcludePolygonVisible)
                {
                    excludeAreaPoints.Add(this.polygonOverlayControlViewModel.ExcludePolygon.ToPointF());
                }

                return new Vmd3Configuration(
                    this.polygonOverlayControlViewModel.IncludePolygon.ToPointF(),
                    excludeAreaPoints,
                    this.vmd3Configuration.ObjectDuration,
                    this.vmd3Configuration.ObjectWidth,
                    this.vmd3Configuration.ObjectHeight,
                    this.vmd3Configuration.TraveledDistance,
                    this.vmd3Configuration.VisualConfirmation);
            }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            var includeArea = this.vmd3Configuration.DetectionArea.ToPoint();
            // Only the first exclude area is loaded. With two stored areas, the second is neither
            // shown nor written back by VmdConfiguration.
            if (this.vmd3Configuration.ExcludeAreas.Any())
            {
                var excludeArea = this.vmd3Configuration.ExcludeAreas.First().ToPoint();

                this.IsExcludeAreaVisible = true;
                this.polygonOverlayControlViewModel.InitializePolygons(includeArea, excludeArea);
            }
            else
            {
                this.IsExcludeAreaVisible = false;
                this.polygonOverlayControlViewModel.InitializePolygons(includeArea, DefaultExcludeArea);
            }

            // Handlers are added on every load and removed only in OnUnloaded. A load without a
            // matching unload would show each message twice.
            this.polygonOverlayControlViewModel.ReachedMaxPointLimit += this.ShowReachedMaxPointLimitMessage;
            this.polygonOverlayControlViewModel.ReachedMinPointLimit += this.ShowReachedMinPointLimitMessage;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            this.polygonOverlayControlViewModel.ReachedMaxPointLimit -= this.ShowReachedMaxPointLimitMessage;
            this.polygonOverlayControlViewModel.ReachedMinPointLimit -= this.ShowReachedMinPointLimitMessage;
        }

        /// <summary>
        /// Both handlers differ only in the resource text they show, and both are owned by this
        /// view model.
        /// </summary>
        private void ShowReachedMaxPointLimitMessage(object sender, EventArgs e)
        {
            this.viewService.ShowMessageBox(
                this,
                Resources.VmdDialog_MaximalNumberOfPoints,
                Resources.VmdDialog_Title,
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }

        private void ShowReachedMinPointLimitMessage(object sender, EventArgs e)
        {
            this.viewService.ShowMessageBox(
                this,
                Resources.VmdDialog_MinimalNumberOfPoints,
                Resources.VmdDialog_Title,
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }
    }
}
