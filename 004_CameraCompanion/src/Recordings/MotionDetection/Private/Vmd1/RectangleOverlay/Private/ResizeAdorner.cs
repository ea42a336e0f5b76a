using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CameraCompanion.Recordings.MotionDetection.Private.Vmd1.RectangleOverlay.Private
{
  /// <summary>
  /// From http://msdn.microsoft.com/en-us/library/ms752288.aspx.
  /// </summary>
  internal class ResizeAdorner : Adorner
  {
    /// <summary>
    /// Also the smallest width and height the rectangle can be resized to, so a corner can never be
    /// dragged past the opposite one.
    /// </summary>
    private const double ThumbSize = 15;
    private readonly Thumb topLeft;
    private readonly Thumb topRight;
    private readonly Thumb bottomLeft;
    private readonly Thumb bottomRight;
    
    // To store and manage the adorner's visual children.
    private readonly VisualCollection visualChildren;

    /// <summary>
    /// Initializes a new instance of the <see cref="ResizeAdorner"/> class.
    /// </summary>
    /// <param name="adornedElement">The adorned element.</param>
    /// <param name="template">The template to use for ResizeAdorner.</param>
    public ResizeAdorner(UIElement adornedElement, ControlTemplate template) : base(adornedElement)
    {
      // The thumbs must be registered as visual children, through VisualChildrenCount and
      // GetVisualChild, or they are never rendered or hit-tested.
      visualChildren = new VisualCollection(this);

      // Opposite corners share a cursor: top-left and bottom-right resize along one diagonal,
      // top-right and bottom-left along the other.
      BuildAdornerCorner(ref topLeft, Cursors.SizeNWSE, template);
      BuildAdornerCorner(ref topRight, Cursors.SizeNESW, template);
      BuildAdornerCorner(ref bottomLeft, Cursors.SizeNESW, template);
      BuildAdornerCorner(ref bottomRight, Cursors.SizeNWSE, template);

      bottomLeft.DragDelta += HandleBottomLeft;
      bottomRight.DragDelta += HandleBottomRight;
      topLeft.DragDelta += HandleTopLeft;
      topRight.DragDelta += HandleTopRight;
    }

    // Arrange the Adorners.
    /// <summary>
    /// When overridden in a derived class, positions child elements and determines a size for a <see 
    /// cref="T:System.Windows.FrameworkElement">FrameworkElement</see> derived class. 
    /// </summary>
    /// <param name="finalSize">The final area within the parent that this object should use to arrange
    /// itself and its children.</param>
    /// <returns>The actual size that is used after the element is arranged in layout.</returns>
    protected override Size ArrangeOverride(Size finalSize)
    {
      double width = ((FrameworkElement)AdornedElement).ActualWidth;
      double height = ((FrameworkElement)AdornedElement).ActualHeight;

      // Arrange the thumbs - they should actually be visible by now.
      // To make the thumbs visible here. The thumb.Arrange method causes OnRender of Thumb to be called, 
      // after which the Control template is expanded and thus the thumbs becomes visible, 
      // as opposed to being visible before, as it is the case in default MSDN code
      topLeft.Arrange(new Rect(-ActualWidth / 2, -ActualHeight / 2, ActualWidth, ActualHeight));
      // Each thumb is centred on its corner, half of it outside the adorned element.
      topRight.Arrange(new Rect(width - ActualWidth / 2, -ActualHeight / 2, ActualWidth, ActualHeight));
      bottomLeft.Arrange(new Rect(-ActualWidth / 2, height - ActualHeight / 2, ActualWidth, ActualHeight));
      bottomRight.Arrange(new Rect(width - ActualWidth / 2, height - ActualHeight / 2, ActualWidth, ActualHeight));

      return finalSize;
    }

    protected override int VisualChildrenCount
    {
      get { return visualChildren.Count; }
    }

    protected override Visual GetVisualChild(int index)
    {
      return visualChildren[index];
    }

    private void HandleTopLeft(object sender, DragDeltaEventArgs args)
    {
      var adornedElement = (FrameworkElement)AdornedElement;

      // Width and Height are NaN until set explicitly; the arithmetic below needs real numbers.
      EnforceSize(adornedElement);

      Point oldPosition = new Point(Canvas.GetLeft(adornedElement), Canvas.GetTop(adornedElement));
      // The new left edge stays at or above 0 and at least ThumbSize left of the unchanged right
      // edge.
      double x = RectangleMath.GetValueWithinRange(oldPosition.X + args.HorizontalChange, oldPosition.X + adornedElement.Width - ThumbSize);
      double y = RectangleMath.GetValueWithinRange(oldPosition.Y + args.VerticalChange, oldPosition.Y + adornedElement.Height - ThumbSize);
      Point newPosition = new Point(x, y);

      Canvas.SetLeft(adornedElement, newPosition.X);
      Canvas.SetTop(adornedElement, newPosition.Y);

      // The size grows by exactly as much as the edge moved, so the right and bottom edges stay
      // put.
      adornedElement.Width = Math.Max(adornedElement.Width + (oldPosition.X - newPosition.X), ThumbSize);
      adornedElement.Height = Math.Max(adornedElement.Height + (oldPosition.Y - newPosition.Y), ThumbSize);
    }

    private void HandleBottomRight(object sender, DragDeltaEventArgs args)
    {
      var adornedElement = (FrameworkElement)AdornedElement;

      EnforceSize(adornedElement);

      Point position = new Point(Canvas.GetLeft(adornedElement), Canvas.GetTop(adornedElement));
      // The right edge is kept within MaxWidth measured from the canvas origin, so MaxWidth and
      // MaxHeight act as the canvas bounds.
      double x = RectangleMath.GetValueWithinRange(adornedElement.Width + args.HorizontalChange, adornedElement.MaxWidth - position.X);
      double y = RectangleMath.GetValueWithinRange(adornedElement.Height + args.VerticalChange, adornedElement.MaxHeight - position.Y);

      adornedElement.Height = Math.Max(y, ThumbSize);
      adornedElement.Width = Math.Max(x, ThumbSize);
    }

    private void HandleTopRight(object sender, DragDeltaEventArgs args)
    {
      var adornedElement = (FrameworkElement)AdornedElement;

      EnforceSize(adornedElement);

      Point position = new Point(Canvas.GetLeft(adornedElement), Canvas.GetTop(adornedElement));
      // Only the top edge moves for this corner; the left edge keeps its position.
      double newY = RectangleMath.GetValueWithinRange(position.Y + args.VerticalChange, position.Y + adornedElement.Height - ThumbSize);
      Canvas.SetTop(adornedElement, newY);

      double newX = RectangleMath.GetValueWithinRange(adornedElement.Width + args.HorizontalChange, adornedElement.MaxWidth - position.X);
      adornedElement.Height = Math.Max(adornedElement.Height + (position.Y - newY), ThumbSize);
      adornedElement.Width = Math.Max(newX, ThumbSize);
    }

    private void HandleBottomLeft(object sender, DragDeltaEventArgs args)
    {
      var adornedElement = (FrameworkElement)AdornedElement;

      EnforceSize(adornedElement);

      Point position = new Point(Canvas.GetLeft(adornedElement), Canvas.GetTop(adornedElement));

      // Only the left edge moves here; the top edge keeps its position.
      double newX = RectangleMath.GetValueWithinRange(position.X + args.HorizontalChange, position.X + adornedElement.Width - ThumbSize);
      Canvas.SetLeft(adornedElement, newX);

      double newY = RectangleMath.GetValueWithinRange(adornedElement.Height + args.VerticalChange, adornedElement.MaxHeight - position.Y);
      adornedElement.Height = Math.Max(newY, ThumbSize);
      adornedElement.Width = Math.Max(adornedElement.Width + (position.X - newX), ThumbSize);
    }

    private void BuildAdornerCorner(ref Thumb cornerThumb, Cursor customizedCursor, ControlTemplate template)
    {
      // Guards against building a corner twice and adding a duplicate visual child.
      if (cornerThumb != null)
      {
        return;
      }

      cornerThumb = new Thumb { Cursor = customizedCursor, Height = ThumbSize, Template = template, Width = ThumbSize };
      visualChildren.Add(cornerThumb);
    }

    private static void EnforceSize(FrameworkElement adornedElement)
    {
      // Height and Width are not specified, try to fetch them from the source control.
      if (adornedElement.Width.Equals(Double.NaN))
      {
        adornedElement.Width = adornedElement.DesiredSize.Width;
      }

      if (adornedElement.Height.Equals(Double.NaN))
      {
        adornedElement.Height = adornedElement.DesiredSize.Height;
      }
    }
  }
}
