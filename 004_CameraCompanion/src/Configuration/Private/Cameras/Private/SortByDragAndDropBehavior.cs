/*
 * Reorders a ListBox's items by drag and drop, moving the data items inside the bound ItemsSource
 * list. A single left click on an item arms a drag by storing the click position and the item's
 * DataContext. Once the mouse moves past the system drag distance, a blocking WPF drag operation
 * carries that data in a private format. During the drag, the preview handlers compute an
 * insertion index from the item under the cursor and show a half-transparent ghost of the dragged
 * item plus a line above or below the target item. On drop the item is removed, reinserted at the
 * adjusted index and selected, and ItemDropped is set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Common.UI.Controls;
using Shapes = System.Windows.Shapes;

namespace CameraCompanion.Configuration.Private.Cameras.Private
{
    /// <summary>
    /// Lets the user reorder the items of a ListBox by drag and drop, showing a drag hint.
    /// </summary>
    internal class SortByDragAndDropBehavior : BehaviorBase<ListBox>
    {
        /// <summary>
        /// This class only ever sets the value to true, after a completed drop, so a property
        /// change is raised only when something else has reset it to false in between.
        /// </summary>
        public static readonly DependencyProperty ItemDroppedProperty =
            DependencyProperty.Register(nameof(ItemDropped), typeof(bool), typeof(SortByDragAndDropBehavior));

        // This format is needed for the drag data
        private readonly DataFormat format = DataFormats.GetDataFormat("DragDropItemsControl");

        /// <summary>
        /// A click whose original source has exactly this type name, the inner view of a text box,
        /// does not arm a drag, so text in an item can still be selected with the mouse.
        /// </summary>
        private const string TextBoxViewTypeName = "System.Windows.Controls.TextBoxView";

        /// <summary>
        /// Opacity of the VisualBrush that paints the ghost of the dragged item.
        /// </summary>
        private const double DragAdornerOpacity = 0.5;

        /// <summary>
        /// In topWindow coordinates, captured on every single click; used to detect the drag
        /// threshold and to place the ghost vertically.
        /// </summary>
        private Point initialMousePosition;
        /// <summary>
        /// Click position relative to the ListBox's top-left corner, computed when the drag starts.
        /// </summary>
        private Vector initialMouseOffset;
        /// <summary>
        /// Non-null means a drag is armed; cleared on button up and after DoDragDrop returns.
        /// </summary>
        private object draggedData;

        private InsertionAdorner insertionAdorner;
        /// <summary>
        /// Window whose coordinate space all mouse positions are measured in.
        /// </summary>
        private Window topWindow;
        /// <summary>
        /// Source of the ghost's brush and size, and of its horizontal position.
        /// </summary>
        private ListBoxItem draggedListItem;
        /// <summary>
        /// Item the insertion line is attached to; null when the list is empty.
        /// </summary>
        private ListBoxItem targetListItem;
        /// <summary>
        /// Position in Items where the dropped item is inserted, from 0 up to the item count.
        /// </summary>
        private int insertionIndex;
        private bool isInFirstHalf;

        /// <summary>
        /// Created lazily on the first drag event with our data and removed after the drop or when
        /// DoDragDrop returns.
        /// </summary>
        private DragAdorner dragAdorner;

        public bool ItemDropped
        {
            get => (bool)GetValue(ItemDroppedProperty);
            set => SetValue(ItemDroppedProperty, value);
        }

        [SuppressMessage("ReSharper", "Mvvm.ObservableObjectViewShouldUseSetProperty", Justification = "We don't need the ListBox to update the UI here, it will update sufficiently itself.")]
        protected override void Initialize()
        {
            // Without AllowDrop the ListBox receives no drag events. Preview (tunneling) events
            // are used so these handlers run before the item controls handle the same input.
            AssociatedObject.AllowDrop = true;

            AssociatedObject.PreviewMouseLeftButtonDown += PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseMove += PreviewMouseMove;
            AssociatedObject.PreviewMouseLeftButtonUp += PreviewMouseLeftButtonUp;

            AssociatedObject.PreviewDragEnter += PreviewDragEnter;
            AssociatedObject.PreviewDragOver += PreviewDragOver;
            AssociatedObject.PreviewDragLeave += PreviewDragLeave;
            AssociatedObject.PreviewDrop += PreviewDrop;
        }

        /// <summary>
        /// Mirrors Initialize so a detached ListBox keeps no references to this behavior.
        /// </summary>
        protected override void Uninitialize()
        {
            AssociatedObject.AllowDrop = false;

            AssociatedObject.PreviewMouseLeftButtonDown -= PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseMove -= PreviewMouseMove;
            AssociatedObject.PreviewMouseLeftButtonUp -= PreviewMouseLeftButtonUp;

            AssociatedObject.PreviewDrop -= PreviewDrop;
            AssociatedObject.PreviewDragEnter -= PreviewDragEnter;
            AssociatedObject.PreviewDragOver -= PreviewDragOver;
            AssociatedObject.PreviewDragLeave -= PreviewDragLeave;
        }

        #region DragDrop Event Handling Methods

        /// <summary>
        /// Remember the mouse position on left mouse button down.
        /// </summary>
        private void PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the first press of a click arms a drag; the second press of a double click
            // returns here and leaves the stored state as it is.
            if (e.ClickCount != 1)
            {
                return;
            }

            var sourceVisual = e.OriginalSource as Visual;
            // Window and position are stored even for excluded clicks; the item is looked up only
            // afterwards.
            topWindow = Window.GetWindow(AssociatedObject);
            initialMousePosition = e.GetPosition(topWindow);

            if (sourceVisual == null || ShouldExclude(sourceVisual)) return;

            // ContainerFromElement walks up from the clicked visual to its ListBoxItem and gives
            // null for clicks outside any item, in which case nothing is armed.
            draggedListItem = AssociatedObject.ContainerFromElement(sourceVisual) as ListBoxItem;
            if (draggedListItem != null)
            {
                draggedData = draggedListItem.DataContext;
            }
        }

        /// <summary>
        /// Excludes the inner text box view and any visual for which
        /// TryFindParent&lt;ToggleSwitch&gt; returns a control, so those controls keep their own
        /// mouse handling.
        /// </summary>
        private static bool ShouldExclude(DependencyObject visual) =>
            visual.GetType().FullName.Equals(TextBoxViewTypeName)
            || visual.TryFindParent<ToggleSwitch>() != null;

        /// <summary>
        /// If mouse button is pressed and the mouse has moved at least a set distance, then start to drag items.
        /// </summary>
        private void PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Nothing armed: either no item was clicked or the button has been released.
            if (draggedData == null)
            {
                return;
            }

            // Get the current mouse position
            var mousePosition = e.GetPosition(topWindow);
            // Either axis is enough: with both minimums at 4, a move of 3 across and 5 down starts
            // the drag.
            if (IsMovementBigEnough(initialMousePosition, mousePosition))
            {
                // Example: click at (120, 300) in the window with the ListBox origin at (20, 250)
                // gives an offset of (100, 50).
                initialMouseOffset = initialMousePosition - AssociatedObject.TranslatePoint(new Point(0, 0), topWindow);

                var data = new DataObject(format.Name, draggedData);
                // DoDragDrop blocks until the drop or cancel; the drag enter, over, leave and drop
                // handlers all run while it waits.
                DragDrop.DoDragDrop(sender as DependencyObject, data, DragDropEffects.Move);

                // Runs after every drag, including cancelled ones or drops outside the list, so
                // the ghost never stays on screen.
                RemoveDraggedAdorner();
                draggedData = null;
            }
        }

        /// <summary>
        /// Releasing the button before the threshold disarms the drag.
        /// </summary>
        private void PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            draggedData = null;
        }

        private void PreviewDragEnter(object sender, DragEventArgs e)
        {
            // GetData gives null for drags that do not carry this behavior's format; then no
            // adorners are shown, but the target is still computed and the event handled.
            var dataFromSource = e.Data.GetData(format.Name);
            DecideDropTarget(e);

            if (dataFromSource != null)
            {
                CreateOrUpdateDraggedAdorner(e.GetPosition(topWindow));
                CreateInsertionAdorner();
            }

            // Shows a ghost that a previous drag leave collapsed.
            if (dragAdorner != null)
            {
                dragAdorner.Visibility = Visibility.Visible;
            }

            e.Handled = true;
        }

        private void PreviewDragOver(object sender, DragEventArgs e)
        {
            var dataFromSource = e.Data.GetData(format.Name);
            // Recomputed on every move so the insertion index follows the cursor.
            DecideDropTarget(e);

            if (dataFromSource != null)
            {
                CreateOrUpdateDraggedAdorner(e.GetPosition(topWindow));
                // Only flips the existing line between above and below and redraws it; the line
                // stays on the item chosen at drag enter.
                UpdateInsertionAdornerPosition();
            }

            e.Handled = true;
        }

        private void PreviewDragLeave(object sender, DragEventArgs e)
        {
            var dataFromSource = e.Data.GetData(format.Name);
            if (dataFromSource != null)
            {
                // A later drag enter creates a new line, so it is removed here rather than hidden.
                RemoveInsertionAdorner();
            }

            if (dragAdorner != null)
            {
                // The ghost is only collapsed, so re-entering reuses it.
                dragAdorner.Visibility = Visibility.Collapsed;
            }

            e.Handled = true;
        }

        private void PreviewDrop(object sender, DragEventArgs e)
        {
            var dataFromSource = e.Data.GetData(format.Name);
            // Stays -1 when the move effect is absent or the item is not in the list.
            int sourceItemIndex = -1;

            if (dataFromSource != null)
            {
                if ((e.Effects & DragDropEffects.Move) != 0)
                {
                    sourceItemIndex = RemoveItem(dataFromSource);
                }

                // Index is -1 if dragged outside listbox
                if (sourceItemIndex != -1 && sourceItemIndex < insertionIndex)
                {
                    insertionIndex--;
                }

                Log.Info("ControlEvent- User is reordering cameras. Moved camera at position {0} to position {1}", sourceItemIndex, insertionIndex);

                InsertItem(dataFromSource);
                // The moved item stays selected at its new place.
                AssociatedObject.SelectedItem = dataFromSource;

                RemoveDraggedAdorner();
                RemoveInsertionAdorner();

                ItemDropped = true;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Takes the index from the Items view and removes at that index in ItemsSource, so both
        /// must have the same order. Returns the index even when ItemsSource is not an IList and
        /// nothing was removed.
        /// </summary>
        private int RemoveItem(object itemToRemove)
        {
            int index = AssociatedObject.Items.IndexOf(itemToRemove);
            var itemList = AssociatedObject.ItemsSource as System.Collections.IList;
            if (itemToRemove != null && itemList != null && index != -1)
            {
                itemList.RemoveAt(index);
            }

            return index;
        }

        /// <summary>
        /// Does nothing when ItemsSource is not an IList.
        /// </summary>
        private void InsertItem(object itemToInsert)
        {
            var itemList = AssociatedObject.ItemsSource as System.Collections.IList;
            if (itemToInsert != null && itemList != null)
            {
                itemList.Insert(insertionIndex, itemToInsert);
            }
        }

        /// <summary>
        /// Example: mouse at y 25 in an item 40 high at index 2 is in its lower half, so the
        /// insertion index is 3.
        /// </summary>
        private void DecideDropTarget(DragEventArgs e)
        {
            int numberOfItems = AssociatedObject.Items.Count;

            if (numberOfItems > 0)
            {
                targetListItem = AssociatedObject.ContainerFromElement(e.OriginalSource as DependencyObject) as ListBoxItem;
                if (targetListItem != null)
                {
                    Point targetListItemCenter = e.GetPosition(targetListItem);
                    insertionIndex = AssociatedObject.ItemContainerGenerator.IndexFromContainer(targetListItem);

                    isInFirstHalf = IsInFirstHalf(targetListItem, targetListItemCenter);
                    if (!isInFirstHalf)
                    {
                        insertionIndex++;
                    }
                }
                else // Mouse is below last item
                {
                    // No item under the cursor: the index left from the previous event decides. An
                    // index of 0 keeps the line above the first item; any other index moves it
                    // below the last item.
                    if (insertionIndex == 0)
                    {
                        targetListItem = AssociatedObject.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                        isInFirstHalf = true;
                    }
                    else // horizontal dragging can trigger this case
                    {
                        targetListItem = AssociatedObject.ItemContainerGenerator.ContainerFromIndex(numberOfItems - 1) as ListBoxItem;
                        isInFirstHalf = false;
                        insertionIndex = numberOfItems;
                    }
                }
            }
            else
            {
                // An empty list takes the item at index 0 and shows no insertion line.
                targetListItem = null;
                insertionIndex = 0;
            }
        }

        #endregion

        #region UI Changes

        /// <summary>
        /// The ghost is a rectangle painted with a VisualBrush of the dragged item at its rendered
        /// size, placed in the ListBox's adorner layer. X follows the item's own left edge; Y is
        /// the mouse's vertical travel plus the click offset. Example: clicked 50 below the ListBox
        /// top and now 30 lower puts the ghost top at 80.
        /// </summary>
        private void CreateOrUpdateDraggedAdorner(Point currentPosition)
        {
            if (dragAdorner == null)
            {
#pragma warning disable S1854 // Remove this useless assignment to local variable 'brush'.
                var adornerLayer = AdornerLayer.GetAdornerLayer(AssociatedObject);
                var brush = new VisualBrush(draggedListItem) {Opacity = DragAdornerOpacity};
#pragma warning restore S1854
                dragAdorner = new DragAdorner(AssociatedObject, draggedListItem.RenderSize, brush);
                adornerLayer.Add(dragAdorner);
            }

            // This corrects the offset and position of the drag hint to the place the item was dragged.
            var itemPosition = draggedListItem.TranslatePoint(new Point(0, 0), AssociatedObject);
            dragAdorner.SetOffsets(itemPosition.X, currentPosition.Y - initialMousePosition.Y + initialMouseOffset.Y);
        }

        /// <summary>
        /// Attached to the target item's own adorner layer, so its coordinates are those of the
        /// item.
        /// </summary>
        private void CreateInsertionAdorner()
        {
            if (targetListItem != null)
            {
                insertionAdorner = new InsertionAdorner(isInFirstHalf, targetListItem);
                AdornerLayer.GetAdornerLayer(targetListItem).Add(insertionAdorner);
            }
        }

        private void UpdateInsertionAdornerPosition()
        {
            if (insertionAdorner != null)
            {
                insertionAdorner.IsDrawnAboveItem = isInFirstHalf;
                insertionAdorner.InvalidateVisual();
            }
        }

        /// <summary>
        /// Clears the field only when the target item's layer was found and the line was removed
        /// from it.
        /// </summary>
        private void RemoveInsertionAdorner()
        {
            if (insertionAdorner != null && targetListItem != null)
            {
                var adornerLayer = AdornerLayer.GetAdornerLayer(targetListItem);
                if (adornerLayer != null)
                {
                    adornerLayer.Remove(insertionAdorner);
                    insertionAdorner = null;
                }
            }
        }

        private void RemoveDraggedAdorner()
        {
            if (dragAdorner != null)
            {
                var adornerLayer = AdornerLayer.GetAdornerLayer(AssociatedObject);
                adornerLayer?.Remove(dragAdorner);
                dragAdorner = null;
            }
        }

        #endregion

        #region Condition checking

        /// <summary>
        /// mousePoint is relative to the item: for a height of 40, y 19.9 is the first half and y
        /// 20 is not.
        /// </summary>
        private static bool IsInFirstHalf(ListBoxItem listItem, Point mousePoint) => mousePoint.Y < listItem.ActualHeight / 2;

        /// <summary>
        /// Thresholds come from SystemParameters, so they follow the system's drag settings.
        /// </summary>
        private static bool IsMovementBigEnough(Point initialMousePoint, Point mousePoint)
        {
            var minimumHorizontalDragDistance = SystemParameters.MinimumHorizontalDragDistance;
            var minimumVerticalDragDistance = SystemParameters.MinimumVerticalDragDistance;
            return Math.Abs(mousePoint.X - initialMousePoint.X) >= minimumHorizontalDragDistance ||
                   Math.Abs(mousePoint.Y - initialMousePoint.Y) >= minimumVerticalDragDistance;
        }

        #endregion

        /// <summary>
        /// Draws a line near the dragged item under the mouse cursor.
        /// </summary>
        private class InsertionAdorner : Adorner
        {
            private readonly Pen pen;
            /// <summary>
            /// Triangle with its tip at (5, 0) and its base from (0, -5) to (0, 5). The segments
            /// are not stroked, and filling closes the figure.
            /// </summary>
            private readonly PathGeometry triangle;

            public InsertionAdorner(bool isInFirstHalf, UIElement adornedElement) : base(adornedElement)
            {
                IsDrawnAboveItem = isInFirstHalf;
                // Not hit-testable, so drag events still reach the items beneath the line.
                IsHitTestVisible = false;

                pen = new Pen {Brush = new SolidColorBrush(Colors.Black), Thickness = 2};
                // Frozen objects can no longer change, so WPF does not track them for updates.
                pen.Freeze();

                var topTriangleLine1 = new LineSegment(new Point(0, -5), false);
                topTriangleLine1.Freeze();

                var topTriangleLine2 = new LineSegment(new Point(0, 5), false);
                topTriangleLine2.Freeze();

                var myPathFigure = new PathFigure {StartPoint = new Point(5, 0)};
                myPathFigure.Segments.Add(topTriangleLine1);
                myPathFigure.Segments.Add(topTriangleLine2);
                myPathFigure.Freeze();

                triangle = new PathGeometry();
                triangle.Figures.Add(myPathFigure);
                triangle.Freeze();
            }

            public bool IsDrawnAboveItem { private get; set; }

            protected override void OnRender(DrawingContext drawingContext)
            {
                // The line spans the item's full width at its top edge, or at its bottom edge when
                // drawn below.
                CalculateStartAndEndPoint(out Point startPoint, out Point endPoint);

                drawingContext.DrawLine(pen, startPoint, endPoint);
                // At the start the triangle points right into the line; rotated 180 degrees at the
                // end it points left.
                DrawTriangle(drawingContext, startPoint, 0);
                DrawTriangle(drawingContext, endPoint, 180);
            }

            private void DrawTriangle(DrawingContext drawingContext, Point origin, double angle)
            {
                // Rotation is pushed after the translation, so the triangle turns about the given
                // point; the two Pops undo both.
                drawingContext.PushTransform(new TranslateTransform(origin.X, origin.Y));
                drawingContext.PushTransform(new RotateTransform(angle));

                drawingContext.DrawGeometry(pen.Brush, null, triangle);

                drawingContext.Pop();
                drawingContext.Pop();
            }

            /// <summary>
            /// Example: an item of 200 by 40 drawn below gives a line from (0, 40) to (200, 40).
            /// </summary>
            private void CalculateStartAndEndPoint(out Point startPoint, out Point endPoint)
            {
                startPoint = new Point();
                endPoint = new Point();

                double width = AdornedElement.RenderSize.Width;
                double height = AdornedElement.RenderSize.Height;

                endPoint.X = width;
                if (!IsDrawnAboveItem)
                {
                    startPoint.Y = height;
                    endPoint.Y = height;
                }
            }
        }

        /// <summary>
        /// Creates a semitransparent 'ghost' of the list item around the mouse cursor
        /// </summary>
        private class DragAdorner : Adorner
        {
            private readonly Shapes.Rectangle child;

            private double offsetLeft;
            private double offsetTop;

            public DragAdorner(UIElement adornedElement, Size size, Brush brush) : base(adornedElement)
            {
                child = new Shapes.Rectangle
                {
                    Fill = brush,
                    Width = size.Width,
                    Height = size.Height,
                    IsHitTestVisible = false
                };
            }

            /// <summary>
            /// One visual child, the rectangle, which GetVisualChild returns for any index.
            /// </summary>
            protected override int VisualChildrenCount
            {
                get { return 1; }
            }

            /// <summary>
            /// Adds the offsets after the layer's own transform, so the ghost moves without a new
            /// layout pass.
            /// </summary>
            public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
            {
                var result = new GeneralTransformGroup();
                result.Children.Add(base.GetDesiredTransform(transform));
                result.Children.Add(new TranslateTransform(offsetLeft, offsetTop));
                return result;
            }

            /// <summary>
            /// The layer update makes WPF query GetDesiredTransform again with the new offsets.
            /// </summary>
            public void SetOffsets(double left, double top)
            {
                this.offsetLeft = left;
                this.offsetTop = top;
                this.UpdateLocation();
            }

            /// <summary>
            /// The adorner takes the size of its rectangle, which is fixed to the dragged item's
            /// size.
            /// </summary>
            protected override Size MeasureOverride(Size constraint)
            {
                child.Measure(constraint);
                return child.DesiredSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                child.Arrange(new Rect(finalSize));
                return finalSize;
            }

            protected override Visual GetVisualChild(int index)
            {
                return child;
            }

            /// <summary>
            /// Before the adorner is added to a layer, Parent is not an AdornerLayer and no update
            /// happens.
            /// </summary>
            private void UpdateLocation()
            {
                (Parent as AdornerLayer)?.Update(AdornedElement);
            }
        }
    }
}
