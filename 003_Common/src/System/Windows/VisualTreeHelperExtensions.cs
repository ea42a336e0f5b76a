namespace System.Windows
{
    using Media;

    /// <summary>
    /// Extensions for the VisualTreeHelper.
    /// </summary>
    public static class VisualTreeHelperExtensions
    {
        /// <summary>
        /// Searches upwards through the visual tree to find a parent of type <typeparamref name="T"/>.
        /// Returns null if a parent is not found.
        /// </summary>
        /// <typeparam name="T">Type to search for.</typeparam>
        /// <param name="source">Instance to search.</param>
        /// <returns>Returns instance of generic T or null.</returns>
        public static T TryFindParent<T>(this DependencyObject source) where T : DependencyObject
        {
            // This climbs the visual parent chain only, so elements reached only through the
            // logical tree, such as popup content, find no parent.
            DependencyObject parentDepObj = VisualTreeHelper.GetParent(source);

            if (parentDepObj == null)
            {
                return null;
            }

            if (parentDepObj is T parent)
            {
                return parent;
            }

            // Each recursive call moves one level up, so the stack depth matches the distance to
            // the visual root.
            return TryFindParent<T>(parentDepObj);
        }

        /// <summary>
        /// Searches upwards through the visual tree to find the <see cref="Windows.Window"/> that owns this visual
        /// element. Falls back to the main window of the application, or null if there is no application.
        /// </summary>
        /// <remarks>
        /// This method does not support windows created using <see cref="Windows.Interop.HwndHost"/>.
        /// </remarks>
        /// <param name="sender">Instance to search.</param>
        /// <returns>Returns the owning window or null.</returns>
        public static Window TryFindWindowOwner(this DependencyObject sender)
        {
            // A Window passed in is returned as is, because it owns itself.
            if (sender is Window window)
            {
                return window;
            }

            // Window.GetWindow follows the logical and visual tree, so it can succeed where the
            // visual parent walk would stop.
            Window windowAlternative = Window.GetWindow(sender);
            if (windowAlternative != null)
            {
                return windowAlternative;
            }

            if (Application.Current == null)
            {
                return null;
            }

            // MainWindow can itself be null, for example before the first window is shown or after
            // it has closed.
            return Application.Current.MainWindow;
        }

        /// <summary>
        /// Searches down through the visual tree to find one child that is of the specified generic type.
        /// If childName is specified then it match the child's name as well.
        /// </summary>
        /// <typeparam name="T">Type to search for.</typeparam>
        /// <param name="parent">Instance to search.</param>
        /// <param name="childName">Name of the child (optional).</param>
        /// <returns>The desired child or null.</returns>
        public static T TryFindChild<T>(this DependencyObject parent, string childName = null)
            where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                // Descendants are searched depth-first before later siblings, so the first match
                // in pre-order is returned, not the shallowest one.
                if (!(child is T))
                {
                    // A child that is not of the requested type is only searched through. The
                    // search breaks as soon as any subtree returns a match.
                    foundChild = child.TryFindChild<T>(childName);

                    if (foundChild != null)
                    {
                        break;
                    }

                    continue;
                }

                if (!string.IsNullOrEmpty(childName))
                {
                    // A child of type T whose name does not match is not searched further. A
                    // matching element nested under it is never found.
                    if (!(child is FrameworkElement frameworkElement) || frameworkElement.Name != childName)
                    {
                        continue;
                    }

                    foundChild = (T)child;
                }
                else
                {
                    foundChild = (T)child;
                }

                break;
            }

            return foundChild;
        }
    }
}
