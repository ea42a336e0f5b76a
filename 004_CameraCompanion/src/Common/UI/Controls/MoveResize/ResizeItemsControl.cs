/*
 * An items host that wraps every item in a new ResizableContentControl and keeps track of which
 * container is selected. It watches each container's IsSelected through a property descriptor. The
 * listener is attached when the container is created, removed on Unloaded and attached again on
 * Loaded. When a container becomes selected, every other generated container is deselected, and
 * the selected one is raised above the rest in z-order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Common.UI.Controls.MoveResize
{
    public class ResizeItemsControl : ItemsControl
    {
	    /// <summary>
	    /// This descriptor lets the control subscribe to IsSelected changes on individual container
	    /// instances.
	    /// </summary>
	    private readonly DependencyPropertyDescriptor isSelectedDependencyPropertyDescriptor;
		
		public ResizeItemsControl()
		{
			isSelectedDependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(ResizableContentControl.IsSelectedProperty, typeof(ResizableContentControl));
        }
        
	    protected override DependencyObject GetContainerForItemOverride()
        {
            // Each container gets this control as its parent, so moves and resizes are bounded by
            // this control's size.
            var ctrl = new ResizableContentControl(this);
            ctrl.Unloaded += ResizableContentControl_Unloaded;
            ctrl.Loaded += ResizableContentControl_Loaded;
			// Listens to IsSelected on each container; the listener is removed when that container
			// unloads and added again when it loads again.
			isSelectedDependencyPropertyDescriptor.AddValueChanged(ctrl, ResizableContentControl_IsSelectedChangedHandler);
			return ctrl;
        }

        /// <summary>
        /// Returning false makes every item, even a ResizableContentControl, get a newly generated
        /// container.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return false;
        }

        private void ResizableContentControl_Loaded(object sender, RoutedEventArgs e)
        {
            var ctrl = sender as ResizableContentControl;
            if (ctrl != null)
            {
                // Removing before adding keeps one listener when Loaded fires repeatedly.
                isSelectedDependencyPropertyDescriptor.RemoveValueChanged(ctrl, ResizableContentControl_IsSelectedChangedHandler);
                isSelectedDependencyPropertyDescriptor.AddValueChanged(ctrl, ResizableContentControl_IsSelectedChangedHandler);
                // The Unloaded handler detaches itself, so it is attached again here for the next
                // unload.
                ctrl.Unloaded -= ResizableContentControl_Unloaded;
                ctrl.Unloaded += ResizableContentControl_Unloaded;
            }
        }

        private void ResizableContentControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var ctrl = sender as ResizableContentControl;
            if (ctrl != null)
            {
	            isSelectedDependencyPropertyDescriptor.RemoveValueChanged(ctrl, ResizableContentControl_IsSelectedChangedHandler);
                // The handler detaches itself, and ResizableContentControl_Loaded attaches it
                // again.
                ctrl.Unloaded -= ResizableContentControl_Unloaded;
            }
        }

		private void ResizableContentControl_IsSelectedChangedHandler(object sender, System.EventArgs e)
		{
			var ctrl = sender as ResizableContentControl;
			if (ctrl == null)
			{
				return;
			}

			// Only a change to true acts. Deselecting the others also lands here with false and
			// returns, so there is no recursion.
			if (!ctrl.IsSelected)
			{
				return;
			}

			BringToFrontAndDeselectOtherControls(ctrl);
		}

	    private void BringToFrontAndDeselectOtherControls(UIElement ctrl)
	    {
		    // Containers above the selected one move down by one, and the selected one takes the
		    // highest original z-index among the others. With A=0, B=1, C=2 and A selected, B
		    // becomes 0, C becomes 1 and A becomes 2.
		    var maxZIndex = 0;
		    var ctrlZIndex = Panel.GetZIndex(ctrl);
		    foreach (var contentControl in GetContentControls())
		    {
			    if (contentControl.Equals(ctrl))
			    {
				    continue;
			    }

			    contentControl.IsSelected = false;
			    var otherZIndex = Panel.GetZIndex(contentControl);
			    maxZIndex = Math.Max(otherZIndex, maxZIndex);
			    if (otherZIndex > ctrlZIndex)
			    {
				    Panel.SetZIndex(contentControl, otherZIndex - 1);
			    }
		    }

		    // The minimum of 1 lifts the selected control above containers left at the default
		    // z-index 0.
		    Panel.SetZIndex(ctrl, Math.Max(maxZIndex, 1));
		}

	    private IEnumerable<ResizableContentControl> GetContentControls()
	    {
		    for (int i = 0; i < Items.Count; ++i)
		    {
			    // Items without a generated container give null, and the pattern match skips them.
			    if (ItemContainerGenerator.ContainerFromIndex(i) is ResizableContentControl resizableContentControl)
			    {
				    yield return resizableContentControl;
			    }
		    }
	    }
	}
}
