/*
 * Lets the user drag an SD card camera entry onto another storage slot to assign that camera to
 * it. A left mouse press on an SDCardCameraControl starts a Move drag whose payload is the
 * control's DataContext. When the drag comes back over its own source, a half-transparent copy is
 * drawn as an adorner, and GiveFeedback moves it with the cursor. Any other element decides in
 * DragEnter whether to accept the drag, and DragOver repeats that choice. Drop asks the target
 * slot to associate the dragged camera's id.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Axis.UI.Mvvm;
using CameraCompanion.Devices.Storage.Private.Configuration.SDCard;
using DragAdorner = CameraCompanion.Configuration.Private.Controls.SortByDragAndDropBehavior.DragAdorner;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
  internal class DragAndDropBehavior : BehaviorBase<FrameworkElement>
  {
    private const double DragAdornerOpacity = 0.5;
    /// <summary>
    /// The payload is the source control's DataContext, so a drag is recognised only when that
    /// DataContext is of this type.
    /// </summary>
    private static readonly Type DraggedDataType = typeof(SDCardCameraViewModel);
    /// <summary>
    /// Written only by UpdateInsertionVisibility and cleared on DragLeave; as a dependency property
    /// the element's visuals can bind to it to show an insertion cue.
    /// </summary>
    public static readonly DependencyProperty InsertionAllowedProperty = DependencyProperty.Register("IsInsertionAllowed", typeof(bool), typeof(DragAndDropBehavior));

    /// <summary>
    /// Screen position of the cursor at mouse down; the adorner offset is measured from here.
    /// </summary>
    private Point startPoint;
    private DragAdorner dragAdorner;

    public bool IsInsertionAllowed
    {
      get { return (bool)GetValue(InsertionAllowedProperty); }
      set { SetValue(InsertionAllowedProperty, value); }
    }

    protected override void Initialize()
    {
      base.Initialize();

      AssociatedObject.AllowDrop = true;

      AssociatedObject.MouseLeftButtonDown += HandleMouseLeftButtonDown;
      AssociatedObject.DragEnter += HandleDragEnter;
      AssociatedObject.DragOver += HandleDragOver;
      AssociatedObject.DragLeave += HandleDragLeave;
      AssociatedObject.Drop += HandleDrop;
      AssociatedObject.GiveFeedback += HandleGiveFeedback;
    }

    protected override void Uninitialize()
    {
      base.Uninitialize();

      AssociatedObject.MouseLeftButtonDown -= HandleMouseLeftButtonDown;
      AssociatedObject.DragEnter -= HandleDragEnter;
      AssociatedObject.DragOver -= HandleDragOver;
      AssociatedObject.DragLeave -= HandleDragLeave;
      AssociatedObject.Drop -= HandleDrop;
      AssociatedObject.GiveFeedback -= HandleGiveFeedback;
    }

    private void HandleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      startPoint = CursorPositionRetriever.GetCursorPosition();

      if (sender is SDCardCameraControl draggedObject)
      {
        // DoDragDrop does not return until the drag ends, so the adorner is removed only after a
        // drop or cancel.
        DragDrop.DoDragDrop(draggedObject, draggedObject.DataContext, DragDropEffects.Move);
        RemoveDragAdorner();
      }
    }

    private void HandleDragEnter(object sender, DragEventArgs e)
    {
      if (e.Data.GetDataPresent(DraggedDataType))
      {
        var draggedData = e.Data.GetData(DraggedDataType);

        // Re-entering its own source element creates the adorner once. A later re-entry, when the
        // adorner already exists, takes the else branch and is refused, because the slot is
        // compared with itself and has the same DiskId.
        if (draggedData.Equals(AssociatedObject.DataContext) && dragAdorner == null)
        {
          CreateDragAdorner((UIElement)sender);
        }
        else
        {
          UpdateInsertionVisibility(e, draggedData);
        }
      }
      else
      {
        e.Effects = DragDropEffects.None;
      }

      e.Handled = true;
    }

    private void UpdateInsertionVisibility(DragEventArgs e, object draggedData)
    {
      IsInsertionAllowed = UsesDifferentSDCardSlots(draggedData, AssociatedObject.DataContext);
      e.Effects = IsInsertionAllowed ? DragDropEffects.Move : DragDropEffects.None;
    }

    /// <summary>
    /// Accepts only when both sides are slots on different disks; a non-slot on either side gives
    /// false. For example, disk ids "A" and "B" allow the move, and "A" and "A" do not.
    /// </summary>
    private static bool UsesDifferentSDCardSlots(object draggedData, object targetData)
    {
      if (!(draggedData is ISDCardSlot draggedSlot))
        return false;

      if (!(targetData is ISDCardSlot targetSlot))
        return false;

      return draggedSlot.DiskId != targetSlot.DiskId;
    }

    private void HandleDragOver(object sender, DragEventArgs e)
    {
      // Keeps the effect DragEnter chose, so a same-disk or foreign target stays at None.
      e.Effects = IsInsertionAllowed ? DragDropEffects.Move : DragDropEffects.None;
      e.Handled = true;
    }

    private void HandleDragLeave(object sender, DragEventArgs e)
    {
      IsInsertionAllowed = false;
      e.Effects = DragDropEffects.None;
      e.Handled = true;
    }

    private void HandleDrop(object sender, DragEventArgs e)
    {
      if (!e.Data.GetDataPresent(DraggedDataType))
        return;

      // A payload that is present but not an SDCardCameraViewModel is ignored.
      if (!(e.Data.GetData(DraggedDataType) is SDCardCameraViewModel sdCard))
        return;

      // A target whose DataContext is not a slot ignores the drop.
      if (AssociatedObject.DataContext is ISDCardSlot targetSlot)
        targetSlot.AssociateCamera(sdCard.CameraId);
    }

    private void HandleGiveFeedback(object sender, GiveFeedbackEventArgs e)
    {
      UpdateDragAdornerPosition();
      e.Handled = true;
    }

    private void CreateDragAdorner(UIElement draggedItem)
    {
      var visualBrush = new VisualBrush(draggedItem) { Opacity = DragAdornerOpacity };
      dragAdorner = new DragAdorner(draggedItem, draggedItem.RenderSize, visualBrush);

      var layer = AdornerLayer.GetAdornerLayer(draggedItem);
      layer.Add(dragAdorner);
    }

    /// <summary>
    /// Runs on every feedback event, but only the source element ever holds an adorner. With a
    /// start point of (100,50) and the cursor at (130,40), the offsets are (30,-10).
    /// </summary>
    private void UpdateDragAdornerPosition()
    {
      if (dragAdorner != null)
      {
        var currentPosition = CursorPositionRetriever.GetCursorPosition();
        dragAdorner.SetOffsets(currentPosition.X - startPoint.X, currentPosition.Y - startPoint.Y);
      }
    }

    private void RemoveDragAdorner()
    {
      // The null check makes calls after a drag that never created an adorner harmless; a missing
      // adorner layer is also tolerated.
      if (dragAdorner == null)
        return;

      var layer = AdornerLayer.GetAdornerLayer(AssociatedObject);
      layer?.Remove(dragAdorner);
      dragAdorner = null;
    }
  }
}
