namespace Telvonex.Dewarp
{
    using System;
    using System.Windows;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Media3D;
    using Private;
    using TelvonexVideoTransformLib = AxisVideoTransformLib;

    /// <summary>
    /// Behavior to dewarp a video. The video shall be of DMO Codec type
    /// </summary>
    public class DMODewarpBehavior : DewarpBehavior
    {
        /// <summary>
        /// Defines the dewarp data.
        /// </summary>
        public static readonly DependencyProperty DewarpDataProperty =
            DependencyProperty.Register("DewarpData", typeof(DewarpData), typeof(DMODewarpBehavior));

        /// <summary>
        /// Define the get dewarping transform func.
        /// </summary>
        public static readonly DependencyProperty GetDewarpingTransformFuncProperty =
            DependencyProperty.Register("GetDewarpingTransformFunc", typeof(Func<TelvonexVideoTransformLib.IDewarpingTransform>), typeof(DMODewarpBehavior));

        /// <summary>
        /// Defines the Is Video Opened dependency property
        /// </summary>
        public static readonly DependencyProperty IsVideoOpenedProperty =
            DependencyProperty.Register("IsVideoOpened", typeof(bool), typeof(DMODewarpBehavior), new PropertyMetadata(IsVideoOpenedPropertyChanged));

        /// <summary>
        /// The duration for the PTZ animation (in milliseconds)
        /// </summary>
        private static readonly Duration PTZAnimationDuration = new Duration(TimeSpan.FromMilliseconds(180));

        /// <summary>
        /// The duration for the dewarp on and off animation (in milliseconds)
        /// </summary>
        private static readonly Duration EffectAnimationDuration = new Duration(TimeSpan.FromMilliseconds(500));

        /// <summary>
        /// The dependency property that contains the new PTZ position to set in GUI.
        /// </summary>
        private static readonly DependencyProperty PTZPositionProperty =
            DependencyProperty.Register("PTZPosition", typeof(Vector3D), typeof(DMODewarpBehavior), new PropertyMetadata(PTZPositionPropertyChanged));

        /// <summary>
        /// The dependency property that contains the current dewarp effect level (0.0 is dewarp off, 1.0 is dewarp on)
        /// </summary>
        private static readonly DependencyProperty EffectLevelProperty =
            DependencyProperty.Register("EffectLevel", typeof(double), typeof(DMODewarpBehavior), new PropertyMetadata(EffectLevelPropertyChanged));

        /// <summary>
        /// DoubleAnimation used for the dewarp on animation (transitioning the effect level from 0.0 to 1.0)
        /// </summary>
        private static readonly DoubleAnimation DewarpOnAnimation = new DoubleAnimation(0.0, 1.0, EffectAnimationDuration)
        {
            AccelerationRatio = AnimationAccelerationRatio,
            DecelerationRatio = AnimationDecelerationRatio
        };

        /// <summary>
        /// DoubleAnimation used for the dewarp off animation (transitioning the effect level from 1.0 to 0.0)
        /// </summary>
        private static readonly DoubleAnimation DewarpOffAnimation = new DoubleAnimation(1.0, 0.0, EffectAnimationDuration)
        {
            AccelerationRatio = AnimationAccelerationRatio,
            DecelerationRatio = AnimationDecelerationRatio
        };

        /// <summary>
        /// The Vector3DAnimation used to animate the PTZ process
        /// </summary>
        private static readonly Vector3DAnimation PTZAnimation = new Vector3DAnimation()
        {
            AccelerationRatio = AnimationAccelerationRatio,
            DecelerationRatio = AnimationDecelerationRatio,
            Duration = PTZAnimationDuration,
            EasingFunction = new SineEase()
        };

        /// <summary>
        /// Represent the max output frame rate.
        /// </summary>
        private const double MaxOutputFramRate = 30.0;

        /// <summary>
        /// Represent 180°.
        /// </summary>
        private const double HundredEightyDegrees = 180.0;

        /// <summary>
        /// Represent the max effect level
        /// </summary>
        private const double MaxEffectLevel = 1.0;

        /// <summary>
        /// Represent the min effect level
        /// </summary>
        private const double MinEffectLevel = 0.0;

        /// <summary>
        /// The acceleration/deceleration ratio used for the animations
        /// </summary>
        private const double AnimationAccelerationRatio = 0.1;

        /// <summary>
        /// The acceleration/deceleration ratio used for the animations
        /// </summary>
        private const double AnimationDecelerationRatio = 0.9;

        /// <summary>
        /// Epsilon used to reset last dewarp/PTZ request when effect level is equal to 0.0
        /// </summary>
        private const double Tolerance = 0.01;

        /// <summary>
        /// The dewarping service
        /// </summary>
        private readonly IDewarpingService dewarpingService = new DewarpingService();

        /// <summary>
        /// Flag value to indicate whether effect level is animating.
        /// </summary>
        private bool isAnimatingEffectLevel;

        /// <summary>
        /// Set by the first stream open and kept afterwards, so a later open can tell that a stream
        /// has been shown before and restore its dewarp state and PTZ position.
        /// </summary>
        private bool hasOpened;

        /// <summary>
        /// Gets or sets the dewarp data.
        /// </summary>
        public DewarpData DewarpData
        {
            get
            {
                return (DewarpData)GetValue(DewarpDataProperty);
            }
            set
            {
                SetValue(DewarpDataProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the get dewarping transform func, which points to the active transform (UVC or DMO).
        /// </summary>
        public Func<TelvonexVideoTransformLib.IDewarpingTransform> GetDewarpingTransformFunc
        {
            get
            {
                return (Func<TelvonexVideoTransformLib.IDewarpingTransform>)this.GetValue(GetDewarpingTransformFuncProperty);
            }

            set
            {
                this.SetValue(GetDewarpingTransformFuncProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the video has been opened or not (if the video is playing).
        /// </summary>
        public bool IsVideoOpened
        {
            get
            {
                return (bool)GetValue(IsVideoOpenedProperty);
            }
            set
            {
                SetValue(IsVideoOpenedProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the dewarp is enable or not
        /// </summary>
        protected override bool IsDewarpEnabled
        {
            get
            {
                return dewarpingService.IsDewarpEnabled;
            }
        }

        /// <summary>
        /// Gets the current field of view
        /// </summary>
        protected override double CurrentFieldOfView
        {
            get
            {
                return dewarpingService.FieldOfView;
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not Pan and Tilt should be available or not
        /// Pan and Tilt shall only be available when dewarp is enabled and the video or live image is not being animated
        /// </summary>
        protected override bool CanPanTilt
        {
            get
            {
                // Adds the size, initialization and fade checks to the base condition.
                return base.CanPanTilt && IsDewarpNavigationAllowed;
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not Zoom should be available or not
        /// Zoom shall only be available when dewarp is enabled and the video or live image is not being animated
        /// </summary>
        protected override bool CanZoom
        {
            get
            {
                // Zoom is blocked while the fade runs, including zooming from overview.
                return base.CanZoom && IsDewarpNavigationAllowed;
            }
        }

        /// <summary>
        /// Gets the manipulation delta translation factor used to adjust panning speed.
        /// </summary>
        protected override double ManipulationDeltaTranslationFactor
        {
            get { return 3.5; }
        }

        /// <summary>
        /// Gets the manipulation scale factor used to amplify pinch zoom steps.
        /// </summary>
        protected override double ManipulationDeltaScaleFactor
        {
            get { return 1.3; }
        }

        /// <summary>
        /// Gets a value indicating whether or not Pan, Tilt and Zoom should be available or not.
        /// Pan Tilt and Zoom shall only be available when the video or live image is not being animated
        /// </summary>
        private bool IsDewarpNavigationAllowed
        {
            get
            {
                // A zero size would make the screen-to-angle calculations divide by zero.
                // Navigation is also blocked while the dewarp on or off fade is running.
                return (Width != 0)
                       && (Height != 0)
                       && dewarpingService.IsInitialized
                       && !isAnimatingEffectLevel;
            }
        }

        /// <summary>
        /// Gets or sets the latest PTZ position that shall be set in GUI.
        /// </summary>
        private Vector3D PTZPosition
        {
            get { return (Vector3D)GetValue(PTZPositionProperty); }
            set { SetValue(PTZPositionProperty, value); }
        }

        /// <summary>
        /// Initialize the behavior.
        /// </summary>
        protected override void Initialize()
        {
            // The animations are static and shared, so each behavior adds its Completed handlers
            // here and removes them again in Uninitialize.
            base.Initialize();

            // Listen to animation completions for use to trigger end-events from the animations
            DewarpOnAnimation.Completed += OnEffectLevelAnimationCompleted;
            DewarpOffAnimation.Completed += OnEffectLevelAnimationCompleted;
            PTZAnimation.Completed += OnPTZAnimationCompleted;
        }

        protected override void Uninitialize()
        {
            // Base unsubscribes element events first; the shared animation handlers are then
            // removed so this instance is no longer called.
            base.Uninitialize();

            DewarpOnAnimation.Completed -= OnEffectLevelAnimationCompleted;
            DewarpOffAnimation.Completed -= OnEffectLevelAnimationCompleted;
            PTZAnimation.Completed -= OnPTZAnimationCompleted;
        }

        /// <summary>
        /// Centers the image on the specified point.
        /// </summary>
        /// <param name="pointToCenterOn">The mouse/touch position on screen.</param>
        /// <param name="isTouchPanEvent">Indication of whether the function is called from a touch pan event</param>
        protected override void Center(Point pointToCenterOn, bool isTouchPanEvent = false)
        {
            var currentPanTilt = new PanTilt(dewarpingService.Pan, dewarpingService.Tilt);

            double currentTiltFoV = TiltFieldOfView(CurrentZoomFactor);

            var newPanTilt = DewarpPtzCalculator.CalculateCenterAngles(
                           pointToCenterOn,
                           currentPanTilt,
                           Width,
                           Height,
                           currentTiltFoV,
                           TiltOrientation,
                           isTouchPanEvent);

            // Panning keeps the current field of view, so the zoom level does not change.
            StartPTZAnimation(newPanTilt.Pan, newPanTilt.Tilt, dewarpingService.FieldOfView);
        }

        /// <summary>
        /// Zoom to the specified point.
        /// </summary>
        /// <param name="mousePosition">The mouse/touch position on screen.</param>
        /// <param name="scaleZoomFactor">The factor multiplied by the current zoom factor.</param>
        protected override void Zoom(Point mousePosition, double scaleZoomFactor)
        {
            bool isZoomOut = scaleZoomFactor <= 1.0;
            Point overviewPosition = mousePosition;

            // If dewarp is not enabled and scaleZoomFactor is decreasing, no need to change position since the program is in overview mode
            if (!IsDewarpEnabled)
            {
                // In overview mode only zooming in has an effect, and it enters dewarp at zoom
                // factor 1 centred on the chosen spot.
                if (isZoomOut)
                {
                    return;
                }

                // Nudges an exact-centre click off the middle line before it is turned into pan
                // and tilt.
                overviewPosition = AdjustInitialHeightPosition(mousePosition);
            }

            // If dewarp is enabled and the user wants to decrease the zoom level to less than 1, disable dewarp with animation
            if (IsDewarpEnabled && CurrentZoomFactor <= 1.01 && isZoomOut)
            {
                StartDewarpOffAnimation();
                return;
            }

            double newZoomFactor;
            PanTilt currentPanTilt;

            // Calculate new Zoom and possibly new Pan Tilt if dewarp is not enabled
            if (!IsDewarpEnabled)
            {
                newZoomFactor = 1;
                // Turns the clicked overview point into pan and tilt angles.
                currentPanTilt = DewarpPtzCalculator.CalculatePanTiltFromOverviewCoordinates(overviewPosition, Width, Height, TiltOrientation);
            }

            else
            {
                /* User is zooming: increase/decrease the zoom level by a step depending on the scaleZoomFactor chosen */
                newZoomFactor = Math.Min(Math.Max(NoZoomFactor, scaleZoomFactor * CurrentZoomFactor), MaxZoomFactor);

                // Current pan and tilt position in radians
                var currentPanTiltRad = new PanTilt(dewarpingService.Pan, dewarpingService.Tilt);

                // Current field of view
                var currentFieldOfViewRad = dewarpingService.FieldOfView;

                var zoomPanTiltMouse = DewarpPtzCalculator.CalculateZoomAngles(
                                      mousePosition,
                                      currentPanTiltRad,
                                      Width,
                                      Height,
                                      currentFieldOfViewRad,
                                      TiltOrientation);

                currentPanTilt = zoomPanTiltMouse.PanTilt;

                mousePosition = zoomPanTiltMouse.MousePoint;
            }

            // For example, a zoom factor of 1 gives PI/4 and a factor of 12 gives PI/15.
            double newTiltFoV = TiltFieldOfView(newZoomFactor);

            // Adjusts new Pan and Tilt angles to keep the mouse position centered while zooming in DMO
            var newPanTilt =
                      DewarpPtzCalculator.CalculateExpectedCenter(
                                                currentPanTilt,
                                                mousePosition,
                                                Width,
                                                Height,
                                                newTiltFoV,
                                                TiltOrientation);

            // If dewarp is not enabled, update GUI and perform the dewarp on animation
            if (!IsDewarpEnabled)
            {
                // Set directly, without animation, so that the corrected view fades in already
                // pointed at the chosen spot.
                PTZPosition = new Vector3D(newPanTilt.Pan, newPanTilt.Tilt, newTiltFoV);
                StartDewarpOnAnimation();
            }

            // Dewarp is enabled, animate PTZ to acquire new position
            else
            {
                // The field of view passed in is the tilt field of view for the new zoom factor.
                // The service field of view then follows the animation, and CurrentZoomFactor with
                // it.
                StartPTZAnimation(newPanTilt.Pan, newPanTilt.Tilt, newTiltFoV);
            }
        }

        /// <summary>
        /// Resets the zoom level
        /// </summary>
        protected override void ResetZoom()
        {
            // Delegates the reset to the dewarping service.
            dewarpingService?.ResetZoom();
        }

        /// <summary>
        /// Will be triggered when the video has been opened.
        /// </summary>
        private void OnVideoStreamOpened()
        {
            // Without a transform dewarp is reported as unsupported, and the service is left
            // uninitialized, so navigation stays blocked. SetCurrentValue keeps the view's binding,
            // so the next camera shown in the same view still gets its own value.
            var dewarpingTransform = GetDewarpingTransformFunc?.Invoke();
            if (dewarpingTransform == null)
            {
                SetCurrentValue(IsDewarpSupportedProperty, false);

                return;
            }

            // The video has been Opened, new stream has arrived
            var shouldBeDewarped = this.hasOpened && this.dewarpingService.IsDewarpEnabled;
            dewarpingService.Initialize(dewarpingTransform);
            dewarpingService.SetLensProfile(LensProfile, NativeImageHeight);
            dewarpingService.SetTiltOrientation(TiltOrientation);

            // Applied after Initialize and the profile setup so the restored state is not
            // overwritten by them.
            dewarpingService.IsDewarpEnabled = shouldBeDewarped;

            // Correcting out put frame rate
            double frameRate = dewarpingService.OutputFrameRate;
            // A zero or negative rate is left untouched, so the doubling in GetFrameRate never
            // starts from a value that cannot grow.
            if (frameRate > 0.0)
            {
                dewarpingService.OutputFrameRate = GetFrameRate(frameRate, MaxOutputFramRate);
            }

            // Set PTZPosition to new PTZ position the new stream might have
            var viewType = (TelvonexVideoTransformLib.ViewType)dewarpingTransform.ViewType;
            var isCameraView = viewType == TelvonexVideoTransformLib.ViewType.device || viewType == TelvonexVideoTransformLib.ViewType.singleOverview;
            // Only camera and single overview views get the previous PTZ position back. Any other
            // view type, like the first open, just marks the behavior as opened.
            if (this.hasOpened && isCameraView)
            {
                this.dewarpingService.SetPTZPosition(this.PTZPosition.X, this.PTZPosition.Y, this.PTZPosition.Z);
            }
            else
            {
                this.hasOpened = true;
            }
        }

        /// <summary>
        /// get the correct output frame rate
        /// </summary>
        /// <param name="inputFrameRate">frame rate to be corrected</param>
        /// <param name="maxFrameRate">max frame rate</param>
        /// <returns>the corrected frame rate</returns>
        private static double GetFrameRate(double inputFrameRate, double maxFrameRate)
        {
            double frameRate = 2 * inputFrameRate;
            // Doubles the rate until the next doubling would reach the cap, then returns the last
            // value below it. For example, 12.5 becomes 25 because 50 is not below 30; 15 stays 15
            // because 30 is not below 30; 40 stays 40.
            return frameRate < maxFrameRate ? GetFrameRate(frameRate, maxFrameRate) : inputFrameRate;
        }

        private static void IsVideoOpenedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool isOpened = (bool)e.NewValue;
            var behavior = (DMODewarpBehavior)d;

            // Only a change to true starts the stream setup; closing the video does nothing here.
            if (isOpened)
            {
                behavior.OnVideoStreamOpened();
            }
        }

        /// <summary>
        /// Will be triggered when the PTZPosition dependency property is changed.
        /// </summary>
        private static void PTZPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (DMODewarpBehavior)d;
            var newPTZPosition = (Vector3D)e.NewValue;

            // Each animated step pushes the intermediate position into the service, so the picture
            // moves along with the animation.
            behavior.dewarpingService.SetPTZPosition(newPTZPosition.X, newPTZPosition.Y, newPTZPosition.Z);
        }

        /// <summary>
        /// Will be triggered when the value of the EffectLevel dependency property is changed.
        /// </summary>
        private static void EffectLevelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (DMODewarpBehavior)d;
            var newEffectLevel = (double)e.NewValue;

            // Each animation tick passes the fade level, from 0.0 for overview to 1.0 for fully
            // corrected.
            behavior.dewarpingService.SetEffectLevel(newEffectLevel);
        }

        /// <summary>
        /// Start the dewarp on animation (from overview to dewarp image).
        /// </summary>
        private void StartDewarpOnAnimation()
        {
            // Set before the animation starts so that IsDewarpNavigationAllowed blocks pan, tilt
            // and zoom until OnEffectLevelAnimationCompleted clears it.
            isAnimatingEffectLevel = true;

            // set IsDewarpEnabled = true to make sure that dewarping service shows dewarped image even if side-by-side preview is turned on
            dewarpingService.IsDewarpEnabled = true;
            BeginAnimation(EffectLevelProperty, DewarpOnAnimation);
        }

        /// <summary>
        /// Start the dewarp off animation (from dewarp to overview image).
        /// </summary>
        private void StartDewarpOffAnimation()
        {
            isAnimatingEffectLevel = true;

            // Removes any running PTZ animation so it stops driving the service position while the
            // view fades back to overview.
            BeginAnimation(PTZPositionProperty, null);
            BeginAnimation(EffectLevelProperty, DewarpOffAnimation);
        }

        /// <summary>
        /// Starts the PTZ (Pan, Tilt and Zoom) animation.
        /// </summary>
        /// <param name="pan">The new pan value.</param>
        /// <param name="tilt">The new tilt value.</param>
        /// <param name="fieldOfView">The new FoV value.</param>
        private void StartPTZAnimation(double pan, double tilt, double fieldOfView)
        {
            ConfigurePTZAnimation(new Vector3D(pan, tilt, fieldOfView));

            BeginAnimation(PTZPositionProperty, PTZAnimation);
        }

        /// <summary>
        /// Will be triggered when an effect is completed.
        /// </summary>
        private void OnEffectLevelAnimationCompleted(object sender, EventArgs e)
        {
            isAnimatingEffectLevel = false;

            var newEffectLevel = (double)GetValue(EffectLevelProperty);

            // Exact comparisons work because the animation holds its exact To value (0.0 or 1.0)
            // when it completes. At 0.0 dewarp is switched off and the overlay data is cleared; at
            // 1.0 the overlay data is rebuilt for the new view.
            if (newEffectLevel.Equals(MinEffectLevel))
            {
                dewarpingService.IsDewarpEnabled = false;
                DewarpData = null;
            }

            // Reached after a dewarp-on fade, so the overlay gets data for the new corrected view.
            if (newEffectLevel.Equals(MaxEffectLevel))
            {
                CreateDewarpData();
            }
        }

        /// <summary>
        /// Triggered when the PTZ animation is completed
        /// </summary>
        private void OnPTZAnimationCompleted(object sender, EventArgs e)
        {
            // Overlay data is published only at the end of a PTZ move, not on every animated step.
            CreateDewarpData();
        }

        /// <summary>
        /// Create dewarp data object for use in dewarp overlay.
        /// The dewarp data object is based on the current PTZ position of the device or the PTZ animation's end point
        /// </summary>
        private void CreateDewarpData()
        {
            // Built from the service's current values, which at this point are the end point of
            // the finished animation.
            DewarpData = new DewarpData(
                                        new Size(Width, Height),
                                        dewarpingService.Pan,
                                        dewarpingService.Tilt,
                                        dewarpingService.FieldOfView,
                                        TiltOrientation,
                                        NativeImageHeight,
                                        LensProfile);
        }

        /// <summary>
        /// Configures the PTZAnimation to match the direction based on passed PTZ data
        /// </summary>
        private void ConfigurePTZAnimation(Vector3D newPTZData)
        {
            double endPan = newPTZData.X;
            double startPan = dewarpingService.Pan;

            // Check if new end pan value is greater than 180 degrees, if so, calculate the new end value to make sure that the animation doesn't rotate more than 180 degrees in any direction.
            if (Math.Abs(endPan - startPan) > HundredEightyDegrees)
            {
                // Makes the animation take the short way round. For example, going from a start of
                // 170 to an end of -170 becomes an end of 190, which animates across 20 rather
                // than 340.
                newPTZData.X = GetNewPanEndPoint(endPan);
            }

            var currentPTZData = new Vector3D(startPan, dewarpingService.Tilt, dewarpingService.FieldOfView);

            // The animation always starts from the service's live position, so an interrupted PTZ
            // animation continues from where it stopped instead of jumping back.
            PTZAnimation.From = currentPTZData;
            PTZAnimation.To = newPTZData;
        }

        /// <summary>
        /// When calculating the pan value used for the end-point of the PTZ animation the rotation can't exceed a 180 degree rotation
        /// so if the newPan value exceeds 180 by going to the right, a -360 is returned to make a rotation to the left instead of the right etc.
        /// </summary>
        /// <param name="newPan">The non-adjusted PTZ.pan value</param>
        /// <returns>A +-360 adjusted endpoint for the PTZ pan animation</returns>
        private static double GetNewPanEndPoint(double newPan)
        {
            // Shifts the value by one full turn toward the start side. A positive end moves down
            // by 360 and a negative or zero end moves up by 360.
            return newPan > 0 ? newPan - 360 : newPan + 360;
        }
    }
}
