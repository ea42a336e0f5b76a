namespace Telvonex.Dewarp
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Media3D;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;

    /// <summary>
    /// Base class for dewarp behaviors.
    /// </summary>
    public abstract class DewarpBehavior : BehaviorBase<FrameworkElement>
    {
        /// <summary>
        /// Defines the video element.
        /// </summary>
        public static readonly DependencyProperty VideoElementProperty =
            DependencyProperty.Register("VideoElement", typeof(FrameworkElement), typeof(DewarpBehavior));

        /// <summary>
        /// Defines the dewarp supported property.
        /// </summary>
        public static readonly DependencyProperty IsDewarpSupportedProperty =
            DependencyProperty.Register("IsDewarpSupported", typeof(bool), typeof(DewarpBehavior));

        /// <summary>
        /// Defines the disable keyboard capturing property.
        /// </summary>
        public static readonly DependencyProperty DisableKeyboardCapturingProperty =
            DependencyProperty.Register("DisableKeyboardCapturing", typeof(bool), typeof(DewarpBehavior));

        /// <summary>
        /// Defines the tilt orientation property.
        /// </summary>
        public static readonly DependencyProperty TiltOrientationProperty =
            DependencyProperty.Register("TiltOrientation", typeof(TiltOrientation), typeof(DewarpBehavior));

        /// <summary>
        /// Defines the key bindings property.
        /// </summary>
        public static readonly DependencyProperty DewarpKeyBindingsProperty =
            DependencyProperty.Register("DewarpKeyBindings", typeof(DewarpKeyBindingCollection), typeof(WPFDewarpBehavior));

        /// <summary>
        /// Defines the lens profile property.
        /// </summary>
        public static readonly DependencyProperty LensProfileProperty =
            DependencyProperty.Register("LensProfile", typeof(Vector3D), typeof(DewarpBehavior));

        /// <summary>
        /// Defines the native image height property.
        /// </summary>
        public static readonly DependencyProperty NativeImageHeightProperty =
            DependencyProperty.Register("NativeImageHeight", typeof(int), typeof(DewarpBehavior));

        /// <summary>
        /// The no zoom factor.
        /// </summary>
        protected const double NoZoomFactor = 1.0;

        /// <summary>
        /// Represent max zoom factor.
        /// </summary>
        protected const double MaxZoomFactor = 12.0;

        /// <summary>
        /// Represent the pan and tilt step size.
        /// </summary>
        private const double PanTiltStep = 100.0;

        /// <summary>
        /// Represent the zoom offset value.
        /// </summary>
        private const double ZoomOffset = 3.0;

        /// <summary>
        /// Represent the Scale zoom in factor.
        /// </summary>
        private const double ScaleZoomInFactor = 1.5;

        /// <summary>
        /// Represent the scale zoom out factor.
        /// </summary>
        private const double ScaleZoomOutFactor = 2.0 / 3.0;

        /// <summary>
        /// Represent the single manipulator.
        /// </summary>
        private const int SingleManipulator = 1;

        /// <summary>
        /// Represent the two manipulators
        /// </summary>
        private const int TwoManipulators = 2;

        /// <summary>
        /// Represent the default native image height.
        /// </summary>
        private const int DefaultNativeImageHeight = 1944;

        /// <summary>
        /// Represent the default lens profile.
        /// </summary>
        private static readonly Vector3D DefaultLensProfile = new Vector3D(-43.9707, 29.1485, 715.7322);

        /// <summary>
        /// The is manipulating flag.
        /// </summary>
        private static bool isManipulating;

        /// <summary>
        /// The owner window.
        /// </summary>
        private Window ownerWindow;

        /// <summary>
        /// Gets a value indicating whether the dewarp is enabled.
        /// </summary>
        protected abstract bool IsDewarpEnabled { get; }

        /// <summary>
        /// Gets the current field of view.
        /// </summary>
        protected abstract double CurrentFieldOfView { get; }

        /// <summary>
        /// Gets or sets the video element.
        /// </summary>
        public FrameworkElement VideoElement
        {
            get
            {
                return (FrameworkElement)this.GetValue(VideoElementProperty);
            }

            set
            {
                this.SetValue(VideoElementProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dewarp is supported.
        /// </summary>
        public bool IsDewarpSupported
        {
            get
            {
                return (bool)GetValue(IsDewarpSupportedProperty);
            }

            set
            {
                SetValue(IsDewarpSupportedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the keyboard capturing is disabled.
        /// </summary>
        public bool DisableKeyboardCapturing
        {
            get
            {
                return (bool)GetValue(DisableKeyboardCapturingProperty);
            }

            set
            {
                SetValue(DisableKeyboardCapturingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the key bindings.
        /// </summary>
        public DewarpKeyBindingCollection DewarpKeyBindings
        {
            get
            {
                return (DewarpKeyBindingCollection)GetValue(DewarpKeyBindingsProperty);
            }

            set
            {
                SetValue(DewarpKeyBindingsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the tilt orientation control.
        /// </summary>
        public TiltOrientation TiltOrientation
        {
            get
            {
                return (TiltOrientation)GetValue(TiltOrientationProperty);
            }

            set
            {
                SetValue(TiltOrientationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the lens profile.
        /// </summary>
        public Vector3D LensProfile
        {
            get
            {
                var retVal = (Vector3D)this.GetValue(LensProfileProperty);

                // An unset property holds the zero vector, and in that case the built-in default
                // profile is used.
                return retVal != default(Vector3D) ? retVal : DefaultLensProfile;
            }

            set
            {
                this.SetValue(LensProfileProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the native image height.
        /// </summary>
        public int NativeImageHeight
        {
            get
            {
                int retVal = (int)GetValue(NativeImageHeightProperty);

                // Zero or negative heights fall back to the default.
                return retVal <= 0 ? DefaultNativeImageHeight : retVal;
            }

            set
            {
                SetValue(NativeImageHeightProperty, value);
            }
        }

        /// <summary>
        /// Gets the element to dewarp.
        /// </summary>
        protected FrameworkElement ElementToDewarp
        {
            get
            {
                // Falls back to the attached element when no separate video element is set.
                return VideoElement ?? AssociatedObject;
            }
        }

        /// <summary>
        /// Gets the height of the video.
        /// </summary>
        protected double Height
        {
            get
            {
                return ElementToDewarp.ActualHeight;
            }
        }

        /// <summary>
        /// Gets the width of the video.
        /// </summary>
        protected double Width
        {
            get
            {
                return ElementToDewarp.ActualWidth;
            }
        }

        /// <summary>
        /// Gets the image center.
        /// </summary>
        protected Point ImageCenter
        {
            get
            {
                return new Point(Width / 2, Height / 2);
            }
        }

        /// <summary>
        /// Gets a value indicating whether we can move the camera up, down, left and right.
        /// </summary>
        protected virtual bool CanPanTilt
        {
            get
            {
                // Panning needs the corrected view. Zoom is allowed in overview too, because
                // zooming in is how the corrected view is entered.
                return IsDewarpSupported && IsDewarpEnabled;
            }
        }

        /// <summary>
        /// Gets a value indicating whether we can zoom in and out.
        /// </summary>
        protected virtual bool CanZoom
        {
            get
            {
                return IsDewarpSupported;
            }
        }

        /// <summary>
        /// Gets the current zoom factor.
        /// </summary>
        protected double CurrentZoomFactor
        {
            get
            {
                // Inverse of TiltFieldOfView. For example, a field of view of PI/4 gives a zoom
                // factor of 1, and PI/15 gives 12.
                return Math.PI / this.CurrentFieldOfView - ZoomOffset;
            }
        }

        /// <summary>
        /// Gets the manipulation delta translation factor used to adjust panning speed.
        /// </summary>
        protected virtual double ManipulationDeltaTranslationFactor
        {
            get { return 1.0; }
        }

        /// <summary>
        /// Gets the manipulation scale factor used to adjust zoom speed.
        /// </summary>
        protected virtual double ManipulationDeltaScaleFactor
        {
            get { return 1.0; }
        }

        /// <summary>
        /// Convert a zoom factor to a tilt field of view.
        /// </summary>
        /// <param name="zoomFactor">
        /// The zoom factor.
        /// </param>
        /// <returns>
        /// The tilt field of view.
        /// </returns>
        protected static double TiltFieldOfView(double zoomFactor)
        {
            // The offset of 3 keeps the field of view at or below PI/4 for zoom factors of 1 and
            // up. For example, a factor of 1.5 gives PI/4.5.
            return Math.PI / (zoomFactor + ZoomOffset);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Initialize()
        {
            SubscribeToEvents();

            // Manipulation must be enabled for the element to raise touch manipulation events.
            // Focusable lets SetFocus move keyboard focus onto it.
            ElementToDewarp.IsManipulationEnabled = true;
            ElementToDewarp.Focusable = true;
        }

        /// <summary>
        /// Undo the initialization.
        /// </summary>
        protected override void Uninitialize()
        {
            UnsubscribeToEvents();
        }

        /// <summary>
        /// Center the image on the specified point.
        /// </summary>
        /// <param name="pointToCenterOn">The mouse/touch position on screen.</param>
        /// <param name="isTouchPanEvent">Indication of whether the function is called from a touch pan event</param>
        protected abstract void Center(Point pointToCenterOn, bool isTouchPanEvent = false);

        /// <summary>
        /// Zoom to the specified point.
        /// </summary>
        /// <param name="mousePosition">The mouse/touch position on screen.</param>
        /// <param name="scaleZoomFactor">The factor multiplied by the current zoom factor.</param>
        protected abstract void Zoom(Point mousePosition, double scaleZoomFactor);

        /// <summary>
        /// Reset zoom.
        /// </summary>
        protected abstract void ResetZoom();

        /// <summary>
        /// Readjust position so that it's not on the horizontal middle line
        /// </summary>
        /// <param name="position">The position relative to the top left corner of the element</param>
        /// <returns>An adjusted position if needed</returns>
        protected Point AdjustInitialHeightPosition(Point position)
        {
            // Only a point exactly at the centre on both axes is moved. It is shifted by one unit
            // up for a ceiling mount and down for a desk mount, and any other orientation is left
            // unchanged.
            bool positionIsDeadCentered = (position.Y / Height == 0.5) && (position.X / Width == 0.5);
            var result = position;

            if (positionIsDeadCentered)
            {
                if (TiltOrientation == TiltOrientation.Ceiling)
                {
                    result = new Point(position.X, position.Y - 1);
                }
                else if (TiltOrientation == TiltOrientation.Desk)
                {
                    result = new Point(position.X, position.Y + 1);
                }
            }

            return result;
        }

        /// <summary>
        /// The subscribe to events.
        /// </summary>
        private void SubscribeToEvents()
        {
            ElementToDewarp.Loaded += OnLoaded;
            ElementToDewarp.Unloaded += OnUnloaded;
            ElementToDewarp.PreviewMouseWheel += OnMouseWheel;
            ElementToDewarp.MouseLeftButtonUp += OnMouseUp;
            ElementToDewarp.ManipulationStarting += OnManipulationStarting;
            ElementToDewarp.ManipulationDelta += OnManipulationDelta;
            ElementToDewarp.TouchUp += OnTouchUp;
        }

        /// <summary>
        /// The unsubscribe to events.
        /// </summary>
        private void UnsubscribeToEvents()
        {
            ElementToDewarp.Loaded -= this.OnLoaded;
            ElementToDewarp.Unloaded -= this.OnUnloaded;
            ElementToDewarp.PreviewMouseWheel -= this.OnMouseWheel;
            ElementToDewarp.MouseLeftButtonUp -= this.OnMouseUp;
            ElementToDewarp.ManipulationStarting -= OnManipulationStarting;
            ElementToDewarp.ManipulationDelta -= this.OnManipulationDelta;
            ElementToDewarp.TouchUp -= this.OnTouchUp;
        }

        /// <summary>
        /// Determine if we can do PanTilt with keyboard.
        /// </summary>
        /// <returns>
        /// The can pan tile with keyboard.
        /// </returns>
        private bool CanPanTiltWithKeyboard()
        {
            // Also requires keyboard capturing not to be disabled.
            return CanPanTilt && !DisableKeyboardCapturing && IsDewarpEnabled;
        }

        /// <summary>
        /// Determine if we can do zoom with keyboard.
        /// </summary>
        /// <returns>
        /// The can zoom with keyboard.
        /// </returns>
        private bool CanZoomWithKeyboard()
        {
            return CanZoom && !DisableKeyboardCapturing;
        }

        /// <summary>
        /// The on loaded.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Find parent window to receive keyboard events from.
            this.ownerWindow = FindOwner(this.ElementToDewarp);

            if (this.ownerWindow == null)
            {
                Log.Error("No owner window found. Unable to add key handler.");

                return;
            }
            // The handler is attached to the window rather than the element, so keys work without
            // the video having focus.
            Keyboard.AddKeyDownHandler(this.ownerWindow, this.KeyboardKeyDown);
        }

        /// <summary>
        /// The on unloaded.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (this.ownerWindow != null)
            {
                // Uses the window found at load time, so the same handler instance is removed that
                // was added.
                Keyboard.RemoveKeyDownHandler(this.ownerWindow, this.KeyboardKeyDown);
            }
        }

        /// <summary>
        /// The keyboard key down.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void KeyboardKeyDown(object sender, KeyEventArgs e)
        {
            // Only the first binding for a key is used. Keys without a binding are left unhandled
            // for other controls.
            var dewarpKeyBinding = DewarpKeyBindings?.FirstOrDefault(kb => kb.Key == e.Key);

            if (dewarpKeyBinding == null)
            {
                return;
            }

            // Marked handled even when the action is currently disallowed, so a bound key never
            // reaches other handlers.
            e.Handled = true;

            switch (dewarpKeyBinding.Action)
            {
                case DewarpAction.ZoomIn:
                    this.ZoomInKeyboard();
                    break;
                case DewarpAction.ZoomOut:
                    this.ZoomOutKeyboard();
                    break;
                case DewarpAction.Left:
                    this.PanLeftKeyboard();
                    break;
                case DewarpAction.Right:
                    this.PanRightKeyboard();
                    break;
                case DewarpAction.Down:
                    this.TiltDownKeyboard();
                    break;
                case DewarpAction.Up:
                    this.TiltUpKeyboard();
                    break;
                case DewarpAction.ResetZoom:
                    // Reset is limited by the pan and tilt condition, so it only applies while
                    // dewarp is on and keyboard capture is enabled.
                    if (this.CanPanTiltWithKeyboard())
                    {
                        this.ResetZoom();
                    }

                    break;
                default:
                    // Every action value must have a case here. A new DewarpAction member throws
                    // until it is handled.
                    throw Asserter.FailException("Unknown enum value: " + dewarpKeyBinding.Action);
            }
        }

        /// <summary>
        /// The on manipulation starting.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private static void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Rotation is left out, so a twist gesture produces only translation and scale.
            e.Mode = ManipulationModes.TranslateX | ManipulationModes.TranslateY | ManipulationModes.Scale;
        }

        /// <summary>
        /// The on manipulation delta.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // One finger pans and two or more fingers zoom, so a pinch never also pans.
            bool singleManipulation = e.Manipulators.Count() == SingleManipulator;

            if (singleManipulation && CanPanTilt)
            {
                Vector translation = e.DeltaManipulation.Translation;

                if (translation.Length > 0)
                {
                    // Marks the touch as a drag so that OnTouchUp does not also treat the release
                    // as a tap to centre.
                    isManipulating = true;
                }

                // A zero step would only centre on the current middle, so it is skipped.
                if (translation.X.Equals(0) && translation.Y.Equals(0))
                {
                    return;
                }

                // Moves the centre against the finger so the picture follows it. For example, a
                // drag of (10, 0) with factor 3.5 centres on a point 35 left of the middle.
                var pointToCenterOnRelativeToCenter = ImageCenter - (ManipulationDeltaTranslationFactor * translation);
                Center(pointToCenterOnRelativeToCenter, true);
            }
            else if (e.Manipulators.Count() >= TwoManipulators && CanZoom)
            {
                var scale = e.DeltaManipulation.Scale.X;

                // A scale of exactly 1 means no size change in this step.
                if (scale.Equals(1d))
                {
                    return;
                }

                // Amplifies the pinch in both directions. With a factor of 1.3, a scale of 1.1
                // becomes 1.43 and 0.9 becomes about 0.69.
                var zoom = scale > 1 ? ManipulationDeltaScaleFactor * scale : scale / ManipulationDeltaScaleFactor;

                // Zooms around the gesture origin rather than the image centre.
                Zoom(e.ManipulationOrigin, zoom);
            }
        }

        /// <summary>
        /// The on touch up.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnTouchUp(object sender, TouchEventArgs e)
        {
            // A touch that ended without a drag counts as a tap and centres on the touch point.
            // The flag is always cleared for the next touch.
            if (CanPanTilt && !isManipulating)
            {
                Point touchPosition = e.GetTouchPoint(ElementToDewarp).Position;
                Center(touchPosition, true);
            }

            isManipulating = false;
        }

        /// <summary>
        /// The on mouse wheel.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!CanZoom)
            {
                return;
            }

            if (e.Delta > 0)
            {
                // Only zooming in takes focus, the same as ZoomInKeyboard.
                SetFocus();
            }

            // The two factors are reciprocal (1.5 and 2/3), so one step in followed by one step
            // out returns to the same zoom unless clamped.
            var factor = e.Delta > 0 ? ScaleZoomInFactor : ScaleZoomOutFactor;

            Zoom(e.MouseDevice.GetPosition(ElementToDewarp), factor);
        }

        /// <summary>
        /// The on mouse up.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!CanPanTilt)
            {
                return;
            }

            Point releasePoint = e.GetPosition(ElementToDewarp);

            // A left click centres the view on the release point.
            Center(releasePoint);
        }

        /// <summary>
        /// The zoom in keyboard.
        /// </summary>
        private void ZoomInKeyboard()
        {
            if (this.CanZoomWithKeyboard())
            {
                this.SetFocus();

                // Keyboard zoom always targets the middle of the element.
                this.Zoom(new Point(this.Width / 2, this.Height / 2), ScaleZoomInFactor);
            }
        }

        /// <summary>
        /// The zoom out keyboard.
        /// </summary>
        private void ZoomOutKeyboard()
        {
            if (this.CanZoomWithKeyboard())
            {
                this.Zoom(new Point(this.Width / 2, this.Height / 2), ScaleZoomOutFactor);
            }
        }

        /// <summary>
        /// The tilt up keyboard.
        /// </summary>
        private void TiltUpKeyboard()
        {
            if (this.CanPanTiltWithKeyboard())
            {
                // Centring on a point 100 units off the middle moves the view by that step in one
                // direction.
                this.Center(new Point(this.Width / 2, (this.Height / 2) - PanTiltStep));
            }
        }

        /// <summary>
        /// The tilt down keyboard.
        /// </summary>
        private void TiltDownKeyboard()
        {
            if (this.CanPanTiltWithKeyboard())
            {
                this.Center(new Point(this.Width / 2, (this.Height / 2) + PanTiltStep));
            }
        }

        /// <summary>
        /// The pan left keyboard.
        /// </summary>
        private void PanLeftKeyboard()
        {
            if (this.CanPanTiltWithKeyboard())
            {
                this.Center(new Point((this.Width / 2) - PanTiltStep, this.Height / 2));
            }
        }

        /// <summary>
        /// The pan right keyboard.
        /// </summary>
        private void PanRightKeyboard()
        {
            if (this.CanPanTiltWithKeyboard())
            {
                this.Center(new Point((this.Width / 2) + PanTiltStep, this.Height / 2));
            }
        }

        /// <summary>
        /// The set focus.
        /// </summary>
        private void SetFocus()
        {
            Keyboard.Focus(ElementToDewarp);
            ElementToDewarp.Focus();
        }

        /// <summary>
        /// The find owner.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <returns>
        /// The <see cref="Window"/>.
        /// </returns>
        private static Window FindOwner(DependencyObject sender)
        {
            // Falls back to the window containing the element, then to the application main
            // window. Null only when none of them exists.
            return (sender as Window) ?? Window.GetWindow(sender) ?? Application.Current?.MainWindow;
        }
    }
}
