/*
 * A content item on a Canvas inside a parent ItemsControl, which the user can move by dragging its
 * body and resize by dragging four corner handles from its template. While a corner is dragged,
 * the opposite edges are pinned through Canvas.Right or Canvas.Bottom, with Left or Top cleared,
 * so the size can follow the cursor. On release, the position is turned back into Left/Top and
 * written to X and Y. The X and Y callbacks mirror every change into Canvas.Left and Canvas.Top. A
 * body drag moves the control by cursor deltas, keeps it inside the parent, sets IsSelected, and
 * runs ChangedCommand on release.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using static System.Windows.Controls.Canvas;

namespace CameraCompanion.Common.UI.Controls.MoveResize
{
	[TemplatePart(Name = "PART_HandleTopLeft", Type = typeof(Polygon))]
	[TemplatePart(Name = "PART_HandleBottomRight", Type = typeof(Polygon))]
	[TemplatePart(Name = "PART_HandleTopRight", Type = typeof(Polygon))]
	[TemplatePart(Name = "PART_HandleBottomLeft", Type = typeof(Polygon))]
	public class ResizableContentControl : ContentControl
    {
		public static readonly DependencyProperty SelectedBorderBrushProperty = DependencyProperty.Register("SelectedBorderBrush", typeof(Brush), typeof(ResizableContentControl), new FrameworkPropertyMetadata(Brushes.Red, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty ResizeHandleBrushProperty = DependencyProperty.Register("ResizeHandleBrush", typeof(Brush), typeof(ResizableContentControl), new FrameworkPropertyMetadata(Brushes.Yellow, FrameworkPropertyMetadataOptions.AffectsRender));
		/// <summary>
		/// Each change of IsSelected runs IsSelectedChangedCallback, which switches Opacity between
		/// SelectedOpacity and 1.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ResizableContentControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, IsSelectedChangedCallback));
		/// <summary>
		/// This value is read only when IsSelected changes, so a new value takes effect at the next
		/// selection change.
		/// </summary>
		public static readonly DependencyProperty SelectedOpacityProperty = DependencyProperty.Register("SelectedOpacity", typeof(double), typeof(ResizableContentControl), new PropertyMetadata(0.5));

		/// <summary>
		/// This command runs with a null parameter whenever a MouseUp reaches the control.
		/// </summary>
		public static readonly DependencyProperty ChangedCommandProperty = DependencyProperty.Register("ChangedCommand", typeof(System.Windows.Input.ICommand), typeof(ResizableContentControl), new PropertyMetadata(null));

		/// <summary>
		/// A change callback copies each new X into Canvas.Left and each new Y into Canvas.Top. The
		/// callbacks fire only when the value actually changes.
		/// </summary>
		public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(ResizableContentControl), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(PositionXChangedHandler)));

		public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(ResizableContentControl), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(PositionYChangedHandler)));

		static ResizableContentControl()
	    {
		    // The default style is looked up by this type, and that style supplies the template
		    // holding the PART_Handle parts.
		    DefaultStyleKeyProperty.OverrideMetadata(typeof(ResizableContentControl), new FrameworkPropertyMetadata(typeof(ResizableContentControl)));
	    }

        /// <summary>
        /// The parent's ActualWidth and ActualHeight bound every move and resize. Drag positions
        /// are measured relative to the parent.
        /// </summary>
        private readonly ItemsControl parent;
		private Polygon handleTopLeft;
		private Polygon handleBottomRight;
		private Polygon handleTopRight;
		private Polygon handleBottomLeft;
		/// <summary>
		/// These are the upper limits for SetWidth and SetHeight. Each handle mouse-down recomputes
		/// them as the distance from the pinned edge to the parent's far edge.
		/// </summary>
		private double resizeMaxWidth;
		private double resizeMaxHeight;
		/// <summary>
		/// This is the range of cursor positions, in parent coordinates, for which a body drag
		/// leaves the whole control inside the parent. It is set on each body mouse-down.
		/// </summary>
		private Rect mouseOutsideBoundingRectangle;
		/// <summary>
		/// This is the cursor position, in parent coordinates, at the last body mouse-down or move.
		/// The next move shifts the control by the distance from it.
		/// </summary>
		private Point previousPoint;

		/// <summary>
		/// Initializes a new instance of the <see cref="ResizableContentControl" /> class.
		/// </summary>
        public ResizableContentControl(ItemsControl parent)
        {
            this.parent = parent;

	        // Top and Left start at 0, which matches the default of X and Y.
	        SetTop(this, 0);
	        SetLeft(this, 0);
        }

		public ICommand ChangedCommand
		{
			get => (ICommand)GetValue(ChangedCommandProperty);
			set => SetValue(ChangedCommandProperty, value);
		}

		public double X
		{
			get => (double)GetValue(XProperty);
			set => SetValue(XProperty, value);
		}

		public double Y
		{
			get => (double)GetValue(YProperty);
			set => SetValue(YProperty, value);
		}

	    public double SelectedOpacity
		{
		    get => (double)GetValue(SelectedOpacityProperty);
		    set => SetValue(SelectedOpacityProperty, value);
	    }
            

	    /// <summary>
		/// Gets or sets item SelectedBorderBrush
		/// </summary>
		public Brush SelectedBorderBrush
        {
			get => (Brush)GetValue(SelectedBorderBrushProperty);
			set => SetValue(SelectedBorderBrushProperty, value);
		}

	    /// <summary>
		/// Gets or sets ResizeHandleBrush
		/// </summary>
		public Brush ResizeHandleBrush
        {
			get => (Brush)GetValue(ResizeHandleBrushProperty);
			set => SetValue(ResizeHandleBrushProperty, value);
		}

	    /// <summary>
		/// Gets or sets IsSelected
		/// </summary>
		public bool IsSelected
        {
			get => (bool)GetValue(IsSelectedProperty);
			set => SetValue(IsSelectedProperty, value);
		}

	    /// <summary>
		/// Finds the necessary template parts and hooks up events
		/// </summary>
		public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

			// If a template was applied before, the handlers are detached from the old parts
			// before the new parts replace the fields.
			if (handleTopLeft != null)
			{
				ResizableContentControl_Unloaded(this, null);
			}

			handleTopLeft = Template.FindName("PART_HandleTopLeft", this) as Polygon;
			handleBottomRight = Template.FindName("PART_HandleBottomRight", this) as Polygon;
			handleTopRight = Template.FindName("PART_HandleTopRight", this) as Polygon;
			handleBottomLeft = Template.FindName("PART_HandleBottomLeft", this) as Polygon;

			HookupEvents();

			// Handlers added in HookupEvents are removed again when the control unloads and added
			// again when it loads.
			Unloaded -= ResizableContentControl_Unloaded;
			// Removing each handler before adding it keeps one subscription when OnApplyTemplate
			// runs again.
			Unloaded += ResizableContentControl_Unloaded;
			Loaded -= ResizableContentControl_Loaded;
			Loaded += ResizableContentControl_Loaded;
        }

		private void ResizableContentControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Detaching first prevents a Loaded without a matching Unloaded from attaching every
			// handler twice.
			ResizableContentControl_Unloaded(sender, e);
			HookupEvents();
		}

		private void ResizableContentControl_Unloaded(object sender, RoutedEventArgs e)
		{
			// Removing a delegate that is not attached does nothing, so this runs the same whether
			// or not HookupEvents ran last.
			handleTopLeft.MouseDown -= HandleTopLeftMouseDown;
			handleTopLeft.MouseMove -= HandleTopLeftMouseMove;
			handleTopLeft.MouseUp -= HandleTopLeftMouseUp;

			handleBottomRight.MouseDown -= HandleBottomRightMouseDown;
			handleBottomRight.MouseMove -= HandleBottomRightMouseMove;
			handleBottomRight.MouseUp -= HandleBottomRightMouseUp;

			handleTopRight.MouseDown -= HandleTopRightMouseDown;
			handleTopRight.MouseMove -= HandleTopRightMouseMove;
			handleTopRight.MouseUp -= HandleTopRightMouseUp;

			handleBottomLeft.MouseDown -= HandleBottomLeftMouseDown;
			handleBottomLeft.MouseMove -= HandleBottomLeftMouseMove;
			handleBottomLeft.MouseUp -= HandleBottomLeftMouseUp;

			MouseDown -= AdornedElement_MouseDown;
			MouseMove -= AdornedElement_MouseMove;
			MouseUp -= AdornedElement_MouseUp;
		}

	    private void HookupEvents()
	    {
		    handleTopLeft.MouseDown += HandleTopLeftMouseDown;
		    handleTopLeft.MouseMove += HandleTopLeftMouseMove;
		    handleTopLeft.MouseUp += HandleTopLeftMouseUp;

		    handleBottomRight.MouseDown += HandleBottomRightMouseDown;
		    handleBottomRight.MouseMove += HandleBottomRightMouseMove;
		    handleBottomRight.MouseUp += HandleBottomRightMouseUp;

		    handleTopRight.MouseDown += HandleTopRightMouseDown;
		    handleTopRight.MouseMove += HandleTopRightMouseMove;
		    handleTopRight.MouseUp += HandleTopRightMouseUp;

		    handleBottomLeft.MouseDown += HandleBottomLeftMouseDown;
		    handleBottomLeft.MouseMove += HandleBottomLeftMouseMove;
		    handleBottomLeft.MouseUp += HandleBottomLeftMouseUp;

		    // The handle MouseDown handlers set e.Handled, so pressing a corner does not also
		    // start a body move here.
		    MouseDown += AdornedElement_MouseDown;
		    MouseMove += AdornedElement_MouseMove;
		    MouseUp += AdornedElement_MouseUp;
	    }

	    private void HandleBottomLeftMouseDown(object sender, MouseButtonEventArgs e)
	    {
		    // A bottom-left drag pins the top and right edges. With a parent 800 wide, Left 100
		    // and Width 200, Right becomes 500 and resizeMaxWidth becomes 300, which lets the left
		    // edge reach 0.
		    var currentElementLeft = GetLeft(this);
		    var currentElementRight = parent.ActualWidth - (currentElementLeft + Width);
		    resizeMaxHeight = parent.ActualHeight - GetTop(this);
		    resizeMaxWidth = parent.ActualWidth - currentElementRight;

		    SetRight(this, currentElementRight);
		    ClearValue(LeftProperty);
		    // Capture keeps MouseMove coming to the handle after the cursor leaves it.
		    handleBottomLeft.CaptureMouse();
		    e.Handled = true;
	    }

	    private void HandleBottomLeftMouseMove(object sender, MouseEventArgs e)
	    {
		    // Resizing happens only while this handle holds capture, not on a plain hover.
		    if (handleBottomLeft.IsMouseCaptured)
		    {
			    var currentPosition = e.GetPosition(parent);
			    var newHeight = currentPosition.Y - GetTop(this);
			    // With the cursor at X 50, a parent 800 wide and Right 500, newWidth is 800 - 50 -
			    // 500 = 250.
			    var newWidth = parent.ActualWidth - currentPosition.X - GetRight(this);
			    SetHeight(newHeight);
			    SetWidth(newWidth);
		    }
	    }

	    private void HandleBottomLeftMouseUp(object sender, MouseButtonEventArgs e)
	    {
		    handleBottomLeft.ReleaseMouseCapture();
		    var currentElementRight = GetRight(this);
		    // With Right 500 and Width 250, X = 800 - 750 = 50. SetLeft is still needed, because
		    // Left was cleared and the X callback does not fire when X is unchanged.
		    X = parent.ActualWidth - (currentElementRight + Width);
		    SetLeft(this, X);
		    ClearValue(RightProperty);
	    }

	    private void HandleTopLeftMouseDown(object sender, MouseButtonEventArgs e)
	    {
			// A top-left drag pins the right and bottom edges, so both Width and Height follow the
			// cursor from the opposite corner.
			handleTopLeft.CaptureMouse();
		    var currentElementTop = GetTop(this);
		    var currentElementLeft = GetLeft(this);
		    var currentElementRight = parent.ActualWidth - (currentElementLeft + Width);
		    var currentElementBottom = parent.ActualHeight - (currentElementTop + Height);
		    resizeMaxHeight = parent.ActualHeight - currentElementBottom;
		    resizeMaxWidth = parent.ActualWidth - currentElementRight;
            SetRight(this, currentElementRight);
		    SetBottom(this, currentElementBottom);
		    ClearValue(TopProperty);
		    ClearValue(LeftProperty);
		    e.Handled = true;
		}

	    private void HandleTopLeftMouseMove(object sender, MouseEventArgs e)
	    {
		    if (handleTopLeft.IsMouseCaptured)
		    {
			    var currentPosition = e.GetPosition(parent);
			    // The height is the gap between the cursor and the pinned bottom edge. With a
			    // parent 600 high, Bottom 300 and the cursor at Y 100, it is 200.
			    var newHeight = parent.ActualHeight - GetBottom(this) - currentPosition.Y;
			    var newWidth = parent.ActualWidth - GetRight(this) - currentPosition.X;
			    SetHeight(newHeight);
			    SetWidth(newWidth);
		    }
	    }

	    private void HandleTopLeftMouseUp(object sender, MouseButtonEventArgs e)
	    {
		    handleTopLeft.ReleaseMouseCapture();
		    var currentElementRight = GetRight(this);
		    var currentElementBottom = GetBottom(this);
		    // Left and Top are rebuilt from the pinned edges and the new size. Right and Bottom
		    // are then cleared, so Left and Top place the control again.
		    Y = parent.ActualHeight - (currentElementBottom + Height);
		    X = parent.ActualWidth - (currentElementRight + Width);
		    SetLeft(this, X);
		    SetTop(this, Y);
		    ClearValue(RightProperty);
		    ClearValue(BottomProperty);
	    }

	    private void HandleBottomRightMouseDown(object sender, MouseButtonEventArgs e)
	    {
		    // The top-left corner stays put, so no edge needs pinning. The limits are the room
		    // left to the parent's right and bottom.
		    resizeMaxHeight = parent.ActualHeight - GetTop(this);
		    resizeMaxWidth = parent.ActualWidth - GetLeft(this);
		    handleBottomRight.CaptureMouse();
		    e.Handled = true;
	    }

	    private void HandleBottomRightMouseMove(object sender, MouseEventArgs e)
	    {
		    if (handleBottomRight.IsMouseCaptured)
		    {
			    // The position relative to the control itself is the new size, because its
			    // top-left corner is fixed.
			    var currentPosition = e.GetPosition(this);
			    SetHeight(currentPosition.Y);
			    SetWidth(currentPosition.X);
		    }
	    }

	    private void HandleBottomRightMouseUp(object sender, MouseButtonEventArgs e)
	    {
		    // Left and Top never changed, so there is no position to convert back.
		    handleBottomRight.ReleaseMouseCapture();
	    }
        
	    private void HandleTopRightMouseDown(object sender, MouseButtonEventArgs e)
	    {
		    // A top-right drag pins the bottom edge through Canvas.Bottom and keeps Left, so only
		    // the top and right edges follow the cursor.
		    var currentElementBottom = parent.ActualHeight - (GetTop(this) + Height);
		    resizeMaxHeight = parent.ActualHeight - currentElementBottom;
		    resizeMaxWidth = parent.ActualWidth - GetLeft(this);
		    SetBottom(this, currentElementBottom);
		    ClearValue(TopProperty);
		    handleTopRight.CaptureMouse();
		    e.Handled = true;
	    }

	    private void HandleTopRightMouseMove(object sender, MouseEventArgs e)
	    {
		    if (handleTopRight.IsMouseCaptured)
		    {
			    var currentPosition = e.GetPosition(parent);
			    var currentLeft = GetLeft(this);
			    var newHeight = parent.ActualHeight - GetBottom(this) - currentPosition.Y;
			    // The width is the cursor's distance from the fixed left edge.
			    var newWidth = currentPosition.X - currentLeft;
			    SetHeight(newHeight);
			    SetWidth(newWidth);
		    }
	    }

	    private void HandleTopRightMouseUp(object sender, MouseButtonEventArgs e)
	    {
		    handleTopRight.ReleaseMouseCapture();
		    var currentElementBottom = GetBottom(this);
		    // Top is rebuilt from the pinned bottom and the new height, and Canvas.Bottom is then
		    // cleared.
		    Y = parent.ActualHeight - (currentElementBottom + Height);
		    SetTop(this, Y);
		    ClearValue(BottomProperty);
		}

	    private void AdornedElement_MouseUp(object sender, MouseButtonEventArgs e)
	    {
		    // Handle MouseUp handlers leave e.Handled unset. So a corner release also bubbles
		    // here, and ChangedCommand runs after both moves and resizes.
		    ReleaseMouseCapture();
		    ChangedCommand?.Execute(null);
	    }

	    private void AdornedElement_MouseMove(object sender, MouseEventArgs e)
	    {
		    var currentLocation = e.GetPosition(parent);
		    // IsMouseCaptured is true only when this control itself holds capture. Moves while a
		    // corner handle has capture are ignored here.
		    if (IsMouseCaptured)
		    {
			    SetTopPosition(currentLocation);
			    SetLeftPosition(currentLocation);
			    // previousPoint is updated only after both axes have used the old value.
			    previousPoint = currentLocation;
		    }
	    }

	    private void AdornedElement_MouseDown(object sender, MouseButtonEventArgs e)
	    {
		    // With a 200x100 control grabbed at (50,20) in a parent of 800x600, the rectangle runs
		    // from (50,20) to (650,520). Those are the cursor positions that keep the whole
		    // control inside.
		    var currentMousePosition = e.GetPosition(this);
		    var borderRight = ActualWidth - currentMousePosition.X;
		    var borderBottom = ActualHeight - currentMousePosition.Y;
		    var secondPoint =
			    new Point(
				    parent.ActualWidth - borderRight,
				    parent.ActualHeight - borderBottom);

		    mouseOutsideBoundingRectangle = new Rect(currentMousePosition, secondPoint);
		    previousPoint = e.GetPosition(parent);
		    CaptureMouse();
		    // This triggers IsSelectedChangedCallback and any IsSelected listeners.
		    IsSelected = true;
		    e.Handled = true;
	    }

	    private void SetTopPosition(Point newPoint)
	    {
		    var heightDiff = (newPoint.Y - previousPoint.Y);
		    var newTop = GetTop(this) + heightDiff;

		    // Inside the rectangle, the control moves by the cursor delta. Above it, the top snaps
		    // to 0. Below it, the top snaps to the parent height minus the control height, for
		    // example 600 - 100 = 500.
		    if (mouseOutsideBoundingRectangle.Top > newPoint.Y)
		    {
			    newTop = 0;
		    }
		    else if (mouseOutsideBoundingRectangle.Bottom < newPoint.Y)
		    {
			    newTop = parent.ActualHeight - ActualHeight;
		    }

		    Y = newTop;
	    }

	    private void SetLeftPosition(Point newPoint)
	    {
		    var widthDiff = (newPoint.X - previousPoint.X);
		    var newLeft = GetLeft(this) + widthDiff;

		    // Horizontal movement follows the same rule: the delta inside the range, the left edge
		    // 0 before it, and flush right past it.
		    if (mouseOutsideBoundingRectangle.Left > newPoint.X)
		    {
			    newLeft = 0;
		    }
		    else if (mouseOutsideBoundingRectangle.Right < newPoint.X)
		    {
			    newLeft = parent.ActualWidth - ActualWidth;
		    }

		    X = newLeft;
	    }

	    private static void IsSelectedChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
	    {
		    var isSelected = (bool)dependencyPropertyChangedEventArgs.NewValue;
		    var selectedOpacity = (double)dependencyObject.GetValue(SelectedOpacityProperty);
		    // With the default SelectedOpacity of 0.5, a selected control draws at half opacity
		    // and returns to 1 when deselected.
		    dependencyObject.SetValue(OpacityProperty, isSelected ? selectedOpacity : 1d);
		}

		private static void PositionXChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The type check guards the cast before Canvas.Left is written.
			var element = d as UIElement;
			if (element != null)
			{
				SetLeft(element, (double)e.NewValue);
			}
		}

		private static void PositionYChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var element = d as UIElement;
			if (element != null)
			{
				SetTop(element, (double)e.NewValue);
			}
		}

		private void SetWidth(double newWidth)
		{
			// The value is clamped to MinWidth first and to resizeMaxWidth second. With MinWidth
			// 20 and a limit of 300, -10 becomes 20 and 400 becomes 300. If MinWidth exceeds the
			// limit, the limit wins.
			var width = Math.Max(newWidth, MinWidth);
			Width = Math.Min(width, resizeMaxWidth);
		}

		private void SetHeight(double newHeight)
		{
			// Heights use the same clamping as SetWidth, with MinHeight and resizeMaxHeight.
			double height = Math.Max(newHeight, MinHeight);
			Height = Math.Min(height, resizeMaxHeight);
		}
	}
}
