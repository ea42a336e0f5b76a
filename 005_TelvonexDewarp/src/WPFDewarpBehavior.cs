using System;
using System.Windows;
using System.Windows.Media.Effects;
using Telvonex.Dewarp.Private;

namespace Telvonex.Dewarp
{
    /// <summary>
    /// Dewarp behavior implementation for WPF applications.
    /// </summary>
	public class WPFDewarpBehavior : DewarpBehavior
	{
		/// <summary>
		/// Contains all necessary data to perform dewarping.
		/// </summary>
		public DewarpData DewarpData
		{
			get { return (DewarpData)GetValue(DewarpDataProperty); }
			set { SetValue(DewarpDataProperty, value); }
		}
		
		/// <summary>
		/// The identifier for the <see cref="DewarpData"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DewarpDataProperty =
			DependencyProperty.Register(
				"DewarpData",
			   typeof(DewarpData),
			   typeof(WPFDewarpBehavior),
			   new FrameworkPropertyMetadata(OnDewarpDataPropertyChanged));

		
		/// <summary>
		/// Gets value indicating if dewarp is currently enabled.
		/// </summary>
		protected override bool IsDewarpEnabled
		{
			// A null DewarpData means the plain overview is shown; every member here treats null
			// as "dewarp off".
			get { return DewarpData != null; }
		}

        /// <summary>
        /// Gets the current field of view.
        /// </summary>
        protected override double CurrentFieldOfView
        {
            // Valid only while IsDewarpEnabled is true; throws NullReferenceException when
            // DewarpData is null.
            get { return DewarpData.FieldOfView; }
        }


        /// <summary>
        /// Centers the view around the provided point.
        /// </summary>
        /// <param name="pointToCenterOn">The position on the WPF-control to center on.</param>
        protected override void Center(Point pointToCenterOn, bool isTouchPanEvent = false)
        {
            // Centering does nothing in the overview; only a zoom-in creates the first DewarpData.
            if (DewarpData == null)
                return;

            var currentPanTilt = new PanTilt(DewarpData.Pan, DewarpData.Tilt);

            // The field of view comes from the current zoom factor, not the stored value, so a
            // center step also applies the TiltFieldOfView mapping.
            var futureFieldOfView = TiltFieldOfView(CurrentZoomFactor);

            var expectedCenter = DewarpPtzCalculator.CalculateCenterAngles(pointToCenterOn, currentPanTilt,
                this.Width, this.Height, futureFieldOfView, TiltOrientation, isTouchPanEvent);

            // A new instance is assigned rather than changed in place, because the
            // property-changed callback only runs on a new reference, and that callback is what
            // updates the effect.
            DewarpData = new DewarpData(new Size(this.Width, this.Height), expectedCenter.Pan, expectedCenter.Tilt,
              futureFieldOfView, TiltOrientation, NativeImageHeight, LensProfile);
        }

		
		/// <summary>
		/// Zooms the view around the provided point.
		/// </summary>
		/// <param name="mousePosition">The base point for the zoom.</param>
		/// <param name="scaleZoomFactor">The relative increase of the zoom.</param>
		protected override void Zoom(Point mousePosition, double scaleZoomFactor)
		{
		    PanTilt expectedCenter;
		    double newZoom;

		    if (DewarpData == null)
		    {
		        // From the overview only a zoom-in (factor above 1) starts dewarping; a zoom-out
		        // or a factor of exactly 1 is ignored.
		        if (scaleZoomFactor <= 1)
		            return;
                
                newZoom = 1;
                // The first dewarped view starts at zoom 1, aimed at the overview point under the
                // pointer.
                expectedCenter = DewarpPtzCalculator.CalculatePanTiltFromOverviewCoordinates(AdjustInitialHeightPosition(mousePosition), this.Width, this.Height, TiltOrientation);
		    }
		    else
		    {
				// Zooming out while at zoom 1 or below leaves dewarp mode and returns to the
				// overview.
				if (CurrentZoomFactor <= 1 && scaleZoomFactor < 1)
		        {
		            DewarpData = null;
                    return;
		        }

		        // The zoom is clamped to 1..12; for example, factor 1.5 at zoom 10 gives 12, not
		        // 15.
		        newZoom = Math.Min(Math.Max(1, scaleZoomFactor * CurrentZoomFactor), 12);
                
                var currentPanTilt = new PanTilt(DewarpData.Pan, DewarpData.Tilt);
		        var currentZoom = DewarpData.FieldOfView;
                var zoomPanTilt = DewarpPtzCalculator.CalculateZoomAngles(mousePosition, currentPanTilt, this.Width, this.Height, currentZoom, TiltOrientation);

		        expectedCenter = zoomPanTilt.PanTilt;
		        // The calculator may adjust the pointer position, and the adjusted point is the
		        // one used below.
		        mousePosition = zoomPanTilt.MousePoint;
            }

            double newFieldOfView = TiltFieldOfView(newZoom);
            // Picks the center that keeps the point under the pointer in place while the field of
            // view changes.
            var expectedDewarpCenter = DewarpPtzCalculator.CalculateExpectedCenter(expectedCenter, mousePosition, this.Width, this.Height, newFieldOfView, TiltOrientation);
        
            DewarpData = new DewarpData(new Size(this.Width, this.Height), expectedDewarpCenter.Pan, expectedDewarpCenter.Tilt,
                newFieldOfView, TiltOrientation, NativeImageHeight, LensProfile);
		}
		

		/// <summary>
		/// Resets the view to its original zoom and position.
		/// </summary>
		protected override void ResetZoom()
		{
			DewarpData = null;
		}

		private static void OnDewarpDataPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((WPFDewarpBehavior)d).DewarpedDataChanged();
		}

		private void DewarpedDataChanged()
		{
			if (DewarpData == null)
			{
				// Removing the effect shows the raw fisheye image.
				ElementToDewarp.Effect = null;
				return;
			}

			// The existing effect is reused so SetDewarpData can animate from the current values
			// instead of jumping.
			if (ElementToDewarp.Effect == null)
			{
                ElementToDewarp.Effect = new DewarpEffect(DewarpData);
			}
			else
			{
				((DewarpEffect)ElementToDewarp.Effect).SetDewarpData(DewarpData);
			}
		}
	}
}
