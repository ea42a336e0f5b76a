/*
 * Lets the user reorder a ListBox's items by dragging them, moving the object within the bound
 * ItemsSource list. A left press records the start point and the row under it. A move past the
 * system drag thresholds starts a WPF drag carrying that row's data. The drag enter, over, leave
 * and drop handlers on the same list work out an insertion index and draw two adorners: a
 * translucent copy of the row that follows the pointer, and a line with arrowheads at the drop
 * spot. On drop the object is removed, reinserted and selected, and ItemDropped is set. The
 * handlers share their state through the instance fields.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Axis.UI.Mvvm;
using CameraCompanion.Common.UI.Controls;

namespace CameraCompanion.Configuration.Private.Controls
{
    internal class SortByDragAndDropBehavior : BehaviorBase<ListBox>
    {
        #region Declarations

        /// <summary>
        /// This code only ever writes true to it, after a completed drop.
        /// </summary>
        public static readonly DependencyProperty ItemDroppedProperty = DependencyProperty.Register("ItemDropped",
                typeof(bool), typeof(SortByDragAndDropBehavior), new PropertyMetadata(default(bool)));

        /// <summary>
        /// TextBoxView is internal to WPF, so it is matched by full type name. Presses on a text
        /// box's text area must not start a drag, so text selection keeps working.
        /// </summary>
        private const string TextBoxViewTypeName = "System.Windows.Controls.TextBoxView";
        private const double DragAdornerOpacity = 0.5;

        /// <summary>
        /// The drag handlers read data only under this format name, so drags carrying other formats
        /// get no adorners and cause no reorder.
        /// </summary>
        private readonly DataFormat format = DataFormats.GetDataFormat("DragDropItemsControl");

        /// <summary>
        /// Pointer position at the press, in topWindow coordinates.
        /// </summary>
        private Point initialMousePosition;
        /// <summary>
        /// Press point relative to the list's top-left corner, taken when the drag starts.
        /// </summary>
        private Vector initialMouseOffset;
        /// <summary>
        /// Non-null only between a press on a row and either the release or the end of a drag;
        /// PreviewMouseMove uses it as its "drag pending" flag.
        /// </summary>
        private object draggedData;
        private InsertionAdorner insertionAdorner;
        private Window topWindow;
        private ListBoxItem draggedListItem;
        private ListBoxItem targetListItem;
        /// <summary>
        /// Index in Items where the dropped object will be inserted, recomputed on every drag enter
        /// and over.
        /// </summary>
        private int insertionIndex;
        /// <summary>
        /// True when the pointer is in the upper half of targetListItem, meaning the insertion goes
        /// above it.
        /// </summary>
        private bool isInFirstHalf;
        private DragAdorner dragAdorner;

        #endregion

        #region Properties

        public bool ItemDropped
        {
            get { return (bool)GetValue(ItemDroppedProperty); }
            set { SetValue(ItemDroppedProperty, value); }
        }
        #endregion

        #region Override methods

        /// <summary>
        /// Tunneling Preview events are used so the list sees presses and moves before its child
        /// controls do. Uninitialize detaches the same handlers.
        /// </summary>
        protected override void Initialize()
        {
            AssociatedObject.AllowDrop = true;
            AssociatedObject.PreviewMouseLeftButtonDown += PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseMove += PreviewMouseMove;
            AssociatedObject.PreviewMouseLeftButtonUp += PreviewMouseLeftButtonUp;
            AssociatedObject.PreviewDragEnter += PreviewDragEnter;
            AssociatedObject.PreviewDragOver += PreviewDragOver;
            AssociatedObject.PreviewDragLeave += PreviewDragLeave;
            AssociatedObject.PreviewDrop += PreviewDrop;
        }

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

        #endregion

        #region Private methods

        private void PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only single clicks can start a drag; a second click of a double-click returns here.
            if (e.ClickCount != 1)
            {
                return;
            }

            var originalSource = e.OriginalSource as Visual;

            // The window and press position are recorded before the exclusion check, so later
            // moves are always measured in the same window coordinates.
            topWindow = Window.GetWindow(AssociatedObject);
            initialMousePosition = e.GetPosition(topWindow);

            if (originalSource == null ||
                ShouldExclude(originalSource))
            {
                return;
            }

            // Maps the pressed visual to its row; a press on empty space or chrome yields null and
            // arms no drag.
            draggedListItem = AssociatedObject.ContainerFromElement(originalSource) as ListBoxItem;

            if (draggedListItem != null)
            {
                draggedData = draggedListItem.DataContext;
            }
        }

        /// <summary>
        /// Returns true for a text box's text area or any element for which TryFindParent finds a
        /// ToggleSwitch, so editing text and flipping switches never start a drag.
        /// </summary>
        private static bool ShouldExclude(DependencyObject visual)
        {
            if (visual.GetType().FullName.Equals(TextBoxViewTypeName))
            {
                return true;
            }

            if (visual.TryFindParent<ToggleSwitch>() != null)
            {
                return true;
            }

            return false;
        }

        private void PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (draggedData == null)
            {
                return;
            }

            // The drag begins only once the pointer has moved at least the system minimum drag
            // distance on either axis.
            if (IsMovementBigEnough(initialMousePosition,
                                    e.GetPosition(topWindow)))
            {
                // Example: the list's top-left is at (100,50) in the window and the press was at
                // (130,80), so the offset is (30,30).
                initialMouseOffset = initialMousePosition - AssociatedObject.TranslatePoint(new Point(0.0, 0.0), topWindow);
                var data = new DataObject(format.Name, draggedData);

                // DoDragDrop blocks until the drop or cancel, and the drag handlers below run
                // inside it. The cleanup after it therefore runs whether or not anything was
                // dropped.
                DragDrop.DoDragDrop((DependencyObject)sender, data, DragDropEffects.Move);

                RemoveDraggedAdorner();

                draggedData = null;
            }
        }

        private void PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A press released without enough movement never starts a drag.
            draggedData = null;
        }

        private void PreviewDragEnter(object sender, DragEventArgs e)
        {
            var data = e.Data.GetData(format.Name);

            // The target is computed even for foreign data; only this behavior's own format gets
            // adorners.
            DecideDropTarget(e);

            if (data != null)
            {
                CreateOrUpdateDraggedAdorner(e.GetPosition(topWindow));
                CreateInsertionAdorner();
            }

            if (dragAdorner != null)
            {
                // Shows the row copy again after PreviewDragLeave hid it.
                dragAdorner.Visibility = Visibility.Visible;
            }

            e.Handled = true;
        }

        private void PreviewDragOver(object sender, DragEventArgs e)
        {
            var data = e.Data.GetData(format.Name);

            DecideDropTarget(e);

            // The insertion line stays on the row it was created for in PreviewDragEnter; here
            // only its above/below side is updated.
            if (data != null)
            {
                CreateOrUpdateDraggedAdorner(e.GetPosition(topWindow));
                UpdateInsertionAdornerPosition();
            }

            e.Handled = true;
        }

        private void PreviewDragLeave(object sender, DragEventArgs e)
        {
            var data = e.Data.GetData(format.Name);

            if (data != null)
            {
                // PreviewDragEnter recreates the line when the pointer comes back.
                RemoveInsertionAdorner();
            }

            if (dragAdorner != null)
            {
                dragAdorner.Visibility = Visibility.Hidden;
            }

            e.Handled = true;
        }

        private void PreviewDrop(object sender, DragEventArgs e)
        {
            var data = e.Data.GetData(format.Name);
            var itemIndex = -1;

            if (data != null)
            {
                // Removing first shifts every later index down by one. Example: items A,B,C,D,
                // with A (index 0) dropped in the lower half of C, so insertionIndex is 3. After
                // removal the list is B,C,D, 0<3 makes the index 2, and inserting gives B,C,A,D.
                if ((e.Effects & DragDropEffects.Move) != 0)
                {
                    itemIndex = RemoveItem(data);
                }

                if (itemIndex != -1 &&
                    itemIndex < insertionIndex)
                {
                    insertionIndex--;
                }

                // itemIndex is -1 here when the Move effect was not set.
                Axis.Core.Logging.Log.Info("ControlEvent- User is reordering cameras. Moved camera at position {0} to position {1}", itemIndex, insertionIndex);

                InsertItem(data);

                // Selects the moved object so the selection follows it to its new place.
                AssociatedObject.SelectedItem = data;

                RemoveDraggedAdorner();
                RemoveInsertionAdorner();

                ItemDropped = true;
            }

            e.Handled = true;
        }

        private int RemoveItem(object itemToRemove)
        {
            // The index comes from Items but is applied to ItemsSource, so the two must be in the
            // same order, with no sorting or filtering in the view. The method returns -1 and
            // removes nothing when the object is not found or ItemsSource is not an IList.
            var itemIndex = AssociatedObject.Items.IndexOf(itemToRemove);
            var itemsSource = AssociatedObject.ItemsSource as IList;

            if (itemToRemove != null &&
                itemsSource != null &&
                itemIndex != -1)
            {
                itemsSource.RemoveAt(itemIndex);
            }

            return itemIndex;
        }

        private void InsertItem(object itemToInsert)
        {
            var itemsSource = AssociatedObject.ItemsSource as IList;

            if (itemToInsert != null &&
                itemsSource != null)
            {
                // Uses insertionIndex as last set by DecideDropTarget and adjusted in PreviewDrop.
                itemsSource.Insert(insertionIndex, itemToInsert);
            }
        }

        /// <summary>
        /// Sets targetListItem, insertionIndex and isInFirstHalf from the pointer. Example: over
        /// the row at index 2, 40 units tall, with the pointer 25 down inside it: that is not the
        /// first half, so insertionIndex is 3.
        /// </summary>
        private void DecideDropTarget(DragEventArgs e)
        {
            var itemCount = AssociatedObject.Items.Count;

            if (itemCount > 0)
            {
                targetListItem = AssociatedObject.ContainerFromElement((DependencyObject)e.OriginalSource) as ListBoxItem;

                if (targetListItem != null)
                {
                    var targetItemCenter = e.GetPosition(targetListItem);

                    insertionIndex = AssociatedObject.ItemContainerGenerator.IndexFromContainer(targetListItem);
                    isInFirstHalf = IsInFirstHalf(targetListItem, targetItemCenter);

                    if (isInFirstHalf == false)
                    {
                        insertionIndex++;
                    }
                }
                else
                {
                    // When the pointer is over no row, this reuses the previous insertionIndex,
                    // which starts at 0. An index of 0 keeps the drop at the top of the first row;
                    // any other value moves it below the last row, at index itemCount.
                    if (insertionIndex == 0)
                    {
                        targetListItem = AssociatedObject.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                        isInFirstHalf = true;
                    }
                    else
                    {
                        targetListItem = AssociatedObject.ItemContainerGenerator.ContainerFromIndex(itemCount - 1) as ListBoxItem;
                        isInFirstHalf = false;
                        insertionIndex = itemCount;
                    }
                }
            }
            else
            {
                // An empty list can only receive an item at index 0, and no row gets a line.
                targetListItem = null;
                insertionIndex = 0;
            }
        }

        private void CreateOrUpdateDraggedAdorner(Point currentPosition)
        {
            // Created lazily on the first enter with this format. It needs draggedListItem, so it
            // assumes the drag began in this same list. The VisualBrush renders the row live at
            // half opacity.
            if (dragAdorner == null)
            {
                var adornerLayer = AdornerLayer.GetAdornerLayer(AssociatedObject);
                var brush = new VisualBrush(draggedListItem) { Opacity = DragAdornerOpacity };

                dragAdorner = new DragAdorner(AssociatedObject, draggedListItem.RenderSize, brush);
                adornerLayer.Add(dragAdorner);
            }

            var itemPosition = draggedListItem.TranslatePoint(new Point(0.0, 0.0), AssociatedObject);
            // X follows the row's own left edge, while Y puts the copy's top edge at the pointer's
            // height within the list. Example: list top at window y 50, pointer at window y 120,
            // so the top is 70.
            dragAdorner.SetOffsets(itemPosition.X, currentPosition.Y - initialMousePosition.Y + initialMouseOffset.Y);
        }

        private void CreateInsertionAdorner()
        {
            // With no target row, as in an empty list, no line is drawn.
            if (targetListItem != null)
            {
                insertionAdorner = new InsertionAdorner(isInFirstHalf, targetListItem);

                var adornerLayer = AdornerLayer.GetAdornerLayer(targetListItem);
                adornerLayer.Add(insertionAdorner);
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

        private void RemoveInsertionAdorner()
        {
            // The field is cleared only when the layer was found and the adorner removed.
            if (insertionAdorner != null && targetListItem != null)
            {
                var adorner = AdornerLayer.GetAdornerLayer(targetListItem);

                if (adorner != null)
                {
                    adorner.Remove(insertionAdorner);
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

        private static bool IsInFirstHalf(ListBoxItem listItem, Point mousePoint)
        {
            // Example: for a row 40 tall, y below 20 counts as the first half.
            return mousePoint.Y < listItem.ActualHeight / 2;
        }

        private static bool IsMovementBigEnough(Point initialMousePoint, Point mousePoint)
        {
            return Math.Abs(mousePoint.X - initialMousePoint.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(mousePoint.Y - initialMousePoint.Y) >= SystemParameters.MinimumVerticalDragDistance;
        }

        #endregion

        #region DragAdorner class

        /// <summary>
        /// A non-hit-testable rectangle painted with the row's brush, so drag events still reach
        /// the rows beneath it. Its position comes from offsets added in GetDesiredTransform.
        /// </summary>
        internal class DragAdorner : Adorner
        {
            private readonly Rectangle child;
            private double offsetLeft;
            private double offsetTop;

            public DragAdorner(UIElement adornedElement, Size size, Brush brush)
                : base(adornedElement)
            {
                child = new Rectangle
                {
                    Fill = brush,
                    Width = size.Width,
                    Height = size.Height,
                    IsHitTestVisible = false
                };
            }

            protected override int VisualChildrenCount
            {
                // There is only one visual child, and GetVisualChild returns it for any index.
                get { return 1; }
            }

            public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
            {
                // Keeps the layer's own transform and adds the offsets, so the copy is placed
                // relative to the adorned list.
                var result = new GeneralTransformGroup();

                result.Children.Add(base.GetDesiredTransform(transform));
                result.Children.Add(new TranslateTransform(offsetLeft, offsetTop));

                return result;
            }

            public void SetOffsets(double left, double top)
            {
                offsetLeft = left;
                offsetTop = top;

                UpdateLocation();
            }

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
            /// Parent is the AdornerLayer once the adorner is added. Update makes the layer
            /// re-query GetDesiredTransform, so the new offsets take effect.
            /// </summary>
            private void UpdateLocation()
            {
                (Parent as AdornerLayer)?.Update(AdornedElement);
            }
        }

        #endregion

        #region InsertionAdorner class

        /// <summary>
        /// Draws a 2-unit black line along the top or bottom edge of the target row, with a filled
        /// triangle at each end pointing inward.
        /// </summary>
        private class InsertionAdorner : Adorner
        {
            private readonly Pen pen;
            private readonly PathGeometry triangle;

            public InsertionAdorner(bool isInFirstHalf, UIElement adornedElement)
                : base(adornedElement)
            {
                IsDrawnAboveItem = isInFirstHalf;
                IsHitTestVisible = false;

                pen = new Pen
                {
                    Brush = new SolidColorBrush(Colors.Black),
                    Thickness = 2.0
                };

                // Freezing makes the pen and geometry read-only, so rendering need not track
                // changes to them.
                pen.Freeze();

                var line1 = new LineSegment(new Point(0.0, -5.0), false);
                line1.Freeze();

                var line2 = new LineSegment(new Point(0.0, 5.0), false);
                line2.Freeze();

                // The triangle has its tip at (5,0) and its base from (0,-5) to (0,5), so
                // unrotated it points right. Its fill closes the open figure.
                var figure = new PathFigure { StartPoint = new Point(5.0, 0.0) };
                figure.Segments.Add(line1);
                figure.Segments.Add(line2);

                figure.Freeze();

                triangle = new PathGeometry();
                triangle.Figures.Add(figure);

                triangle.Freeze();
            }

            /// <summary>
            /// True draws the line at the row's top edge, false at its bottom edge.
            /// </summary>
            public bool IsDrawnAboveItem { private get; set; }

            protected override void OnRender(DrawingContext drawingContext)
            {
                CalculateStartAndEndPoint(out var startPoint, out var endPoint);

                drawingContext.DrawLine(pen, startPoint, endPoint);

                DrawTriangle(drawingContext, startPoint, 0.0);
                // Rotating by 180 turns the end triangle to point left, back toward the line.
                DrawTriangle(drawingContext, endPoint, 180.0);
            }

            private void DrawTriangle(DrawingContext drawingContext, Point origin, double angle)
            {
                // Translating first and then rotating turns the triangle about the given origin;
                // the two Pops undo both transforms.
                drawingContext.PushTransform(new TranslateTransform(origin.X, origin.Y));
                drawingContext.PushTransform(new RotateTransform(angle));
                drawingContext.DrawGeometry(pen.Brush, null, triangle);
                drawingContext.Pop();
                drawingContext.Pop();
            }

            /// <summary>
            /// Example: a row 200 by 40 drawn below gives (0,40) to (200,40); drawn above, it gives
            /// (0,0) to (200,0).
            /// </summary>
            private void CalculateStartAndEndPoint(out Point startPoint, out Point endPoint)
            {
                startPoint = new Point();
                endPoint = new Point();

                double width = AdornedElement.RenderSize.Width;
                double height = AdornedElement.RenderSize.Height;

                endPoint.X = width;

                if (IsDrawnAboveItem == false)
                {
                    startPoint.Y = height;
                    endPoint.Y = height;
                }
            }
        }
        #endregion
    }
}
