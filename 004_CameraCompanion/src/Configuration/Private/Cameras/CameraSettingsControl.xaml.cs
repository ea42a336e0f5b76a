/*
 * Moves keyboard focus back to the selected row of a ListView when the window regains focus after
 * items are added to that list. A static class handler lets mouse-wheel events pass through every
 * ListView. When a list loads, Rx streams over its collection changes, its owner window's focus
 * state and its Unloaded event are combined. After each Add, the next time keyboard focus enters
 * the owner window, focus goes to the selected item's container. This repeats until the list
 * unloads.
 */
using System;
using System.Collections.Specialized;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CameraCompanion.Configuration.Private.Controls;

namespace CameraCompanion.Configuration.Private.Cameras
{
    internal partial class CameraSettingsControl
    {
        static CameraSettingsControl()
        {
            // The class handler is registered with handledEventsToo set to true and applies to
            // every ListView. Resetting Handled to false lets a wheel event a ListView has already
            // consumed keep bubbling, so enclosing elements can still scroll.
            EventManager.RegisterClassHandler(typeof(ListView), MouseWheelEvent, new MouseWheelEventHandler((s, args) =>
            {
                args.Handled = false;
            }), true);
        }

        #region Constructor

        public CameraSettingsControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Event handling

        private void List_OnLoaded(object sender, RoutedEventArgs e)
        {
            var list = (ListView)sender;
            // ItemsSource must be non-null and implement INotifyCollectionChanged, otherwise the
            // cast or the subscription below throws.
            var notifyingCollection = (INotifyCollectionChanged)list.ItemsSource;

            var listCollectionEvents = Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                ev => notifyingCollection.CollectionChanged += ev,
                ev => notifyingCollection.CollectionChanged -= ev)
                .Where(ev => ev.EventArgs.Action == NotifyCollectionChangedAction.Add);

            // The window returned here is subscribed to directly, so the list must have an owner
            // window when it loads.
            var ownerWindow = list.TryFindWindowOwner();
            var ownerWindowActiveEvents = Observable.FromEventPattern<DependencyPropertyChangedEventHandler, DependencyPropertyChangedEventArgs>(
                ev => ownerWindow.IsKeyboardFocusWithinChanged += ev,
                ev => ownerWindow.IsKeyboardFocusWithinChanged -= ev)
                .Where(ev => (bool)ev.EventArgs.NewValue);

            var unloadEvent = Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                ev => list.Unloaded += ev,
                ev => list.Unloaded -= ev)
                .Take(1);

            // SkipUntil ignores focus gains until an Add has happened, Take(1) reacts to only the
            // first one after it, and Repeat re-arms the chain. Each Add therefore triggers at
            // most one refocus, and TakeUntil ends everything on the first Unloaded.
            ownerWindowActiveEvents
                .SkipUntil(listCollectionEvents)
                .Take(1)
                .Repeat()
                .TakeUntil(unloadEvent)
                .Subscribe(ev =>
                {
                    FocusSelectedItem(list);
                });
        }

        private static void FocusSelectedItem(ListView listView)
        {
            // ContainerFromItem gives null when nothing is selected or the row's container has not
            // been generated, and in that case focus is left alone.
            var selectedItem = listView.ItemContainerGenerator.ContainerFromItem(listView.SelectedItem) as ListViewItem;

            if (selectedItem != null)
            {
                selectedItem.Focus();
            }
        }
        #endregion
    }
}
