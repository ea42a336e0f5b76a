/*
 * Backs the VMD 2 area editor. On load it turns a Vmd2Configuration into include and exclude
 * polygons on the polygon overlay view model, which then holds the live, user-edited shapes.
 * Reading VmdConfiguration builds a fresh Vmd2Configuration from those polygons, with an empty
 * exclude list when the exclude polygon is hidden. Point-limit events raised by the overlay become
 * information message boxes through the view service. Those handlers are attached in OnLoaded and
 * detached in OnUnloaded, so the two calls must stay paired to avoid duplicate messages after
 * repeated loads.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Axis.Core.Contracts;
    using Axis.UI.Controls.PolygonOverlay;
    using Axis.UI.Mvvm;
    using CameraCompanion.Recordings.MotionDetection.Vmd2;
    using CameraCompanion.Properties;

    /// <inheritdoc cref="IVmd2ConfigControlViewModel" />
    internal class Vmd2ConfigControlViewModel : ViewModelBase, IVmd2ConfigControlViewModel
    {
        /// <summary>
        ///     Default exclude area.
        /// </summary>
        private static readonly IEnumerable<Point> DefaultExcludeArea = new List<Point>
        {
            new(-0.5, 0.5),
            new(0.5, 0.5),
            new(0.5, -0.5),
            new(-0.5, -0.5),
        };

        /// <summary>
        ///     The shared instance of <see cref="IViewService" />.
        /// </summary>
        private readonly IViewService viewService;

        /// <summary>
        ///     The polygon overlay control view model.
        /// </summary>
        private readonly IPolygonOverlayControlViewModel polygonOverlayControlViewModel;

        /// <summary>
        ///     The VMD 2 configuration.
        /// </summary>
        private readonly Vmd2Configuration vmd2Configuration;

        /// <summary>
        ///     Initializes a new instance of the <see cref="Vmd2ConfigControlViewModel" /> class.
        /// </summary>
        /// <param name="vmd2Configuration">The VMD 2 configuration.</param>
        /// <param name="viewService">The <see cref="IViewService" />.</param>
        /// <param name="polygonOverlayControlViewModel">The polygon overlay control view model.</param>
        public Vmd2ConfigControlViewModel(Vmd2Configuration vmd2Configuration, IViewService viewService, IPolygonOverlayControlViewModel polygonOverlayControlViewModel)
        {
            // Only the configuration is checked; the view service and overlay view model are
            // stored as given.
            Parameter.RequiresNotNull(vmd2Configuration);

            this.vmd2Configuration = vmd2Configuration;
            this.viewService = viewService;
            this.polygonOverlayControlViewModel = polygonOverlayControlViewModel;
        }

        /// <inheritdoc />
        public IViewModelBase OverlayControlViewModel => this.polygonOverlayControlViewModel;

        /// <inheritdoc />
        public bool IsExcludeAreaVisible
        {
            get => Get<bool>();
            set
            {
                // The overlay is updated before the stored value, so its exclude polygon shows or
                // hides along with this flag. The getter returns only the stored flag.
                this.polygonOverlayControlViewModel.IsExcludePolygonVisible = value;
                Set(value);
            }
        }

        /// <inheritdoc />
        public ICommand RemoveSelectedPointCommand => this.polygonOverlayControlViewModel.RemoveSelectedPointCommand;

        /// <inheritdoc />
        public IVmdConfiguration VmdConfiguration
        {
            get
            {
                // The overlay's own flag decides, so the result matches what is drawn.
                if (this.polygonOverlayControlViewModel.IsExcludePolygonVisible)
                {
                    return new Vmd2Configuration(
                        this.polygonOverlayControlViewModel.IncludePolygon.ToPointF(),
                        this.polygonOverlayControlViewModel.ExcludePolygon.ToPointF());
                }

                // A hidden exclude polygon stays in the overlay but is returned as an empty list.
                // XmlBuilder treats an empty list as no exclude area and writes no Exclude rule
                // parameter.
                return new Vmd2Configuration(
                    this.polygonOverlayControlViewModel.IncludePolygon.ToPointF(),
                    new List<System.Drawing.PointF>());
            }
        }

        /// <inheritdoc />
        public override void OnLoaded()
        {
            base.OnLoaded();

            var excludeAreaPoints = this.vmd2Configuration.ExcludeArea.ToPoint();
            var includeAreaPoints = this.vmd2Configuration.IncludeArea.ToPoint();

            // A saved exclude area turns exclusion on and is loaded as it is. Otherwise exclusion
            // is off and the default square is loaded in its place.
            if (excludeAreaPoints.Any())
            {
                IsExcludeAreaVisible = true;
                this.polygonOverlayControlViewModel.InitializePolygons(includeAreaPoints, excludeAreaPoints);
            }
            else
            {
                IsExcludeAreaVisible = false;
                this.polygonOverlayControlViewModel.InitializePolygons(includeAreaPoints, DefaultExcludeArea);
            }

            this.polygonOverlayControlViewModel.ReachedMaxPointLimit += this.ShowReachedMaxPointLimitMessage;
            this.polygonOverlayControlViewModel.ReachedMinPointLimit += this.ShowReachedMinPointLimitMessage;
        }

        /// <inheritdoc />
        public override void OnUnloaded()
        {
            base.OnUnloaded();

            this.polygonOverlayControlViewModel.ReachedMaxPointLimit -= this.ShowReachedMaxPointLimitMessage;
            this.polygonOverlayControlViewModel.ReachedMinPointLimit -= this.ShowReachedMinPointLimitMessage;
        }

        /// <summary>
        ///     Shows error message after reaching maximal point limit.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ShowReachedMaxPointLimitMessage(object sender, EventArgs e)
        {
            this.viewService.ShowMessageBox(
                this,
                Resources.VmdDialog_MaximalNumberOfPoints,
                Resources.VmdDialog_Title,
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }

        /// <summary>
        ///     Shows error message after reaching minimal point limit.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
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
