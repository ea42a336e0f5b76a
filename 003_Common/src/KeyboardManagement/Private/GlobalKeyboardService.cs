/*
 * Routes WPF key-down events to registered callbacks, using one key-down handler per window. A
 * caller registers a key gesture with a callback and an optional view model, and without a view
 * model the one given to RegisterMainWindow is used. The owning window is found by walking up the
 * visual tree from the view's element. The handler is attached when a window gets its first
 * listener and removed when its last listener goes. On a key press, the listener whose gesture
 * matches and whose window is the sender decides whether the event is handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;

namespace Common.KeyboardManagement.Private
{
    [Implements(typeof(IGlobalKeyboardService))]
    [SingleInstance]
    internal class GlobalKeyboardService : IGlobalKeyboardService
    {
        /// <summary>
        /// One shared list for all windows; it also shows whether a window already has the handler
        /// attached.
        /// </summary>
        private readonly IList<KeyListener> keyListeners;
        private IViewModelBase mainWindowViewModel;

        public GlobalKeyboardService()
        {
            keyListeners = new List<KeyListener>();
        }

        public void RegisterMainWindow(IViewModelBase windowViewModel)
        {
            mainWindowViewModel = windowViewModel;
        }

        public void RegisterKeyListener(KeyGesture keyGesture, Func<bool> keyDownFunction, IViewModelBase viewModel = null)
        {
            if (viewModel != null)
            {
                Parameter.Requires(viewModel.View != null, "View model must be connected to a view.");
            }
            // With no view model passed and no main window registered, ownerViewModel is null, so
            // RegisterMainWindow must be called before registering main-window keys.
            var ownerViewModel = viewModel ?? mainWindowViewModel;

            var window = GetParentWindowObject(ownerViewModel.View.Element);
            // The duplicate check compares key, modifiers and window but not the view model, so
            // the same gesture from two view models in one window counts as a duplicate.
            if (keyListeners.Any(listener => listener.AreKeyAndWindowEqual(keyGesture, window)))
            {
                Asserter.Fail("Key gesture already registered for this window, " + keyGesture);
            }

            // The handler is attached only for a window's first listener, so a single key press is
            // not dispatched twice.
            if (!keyListeners.Any(listener => listener.Window == window))
            {
                Keyboard.AddKeyDownHandler(window, HandleKeyEvent);
            }
            keyListeners.Add(new KeyListener(keyGesture, keyDownFunction, window, ownerViewModel));
        }

        public void UnregisterKeyListener(KeyGesture keyGesture, IViewModelBase viewModel = null)
        {
            var ownerViewModel = viewModel ?? mainWindowViewModel;
            // Lookup is by gesture and owning view model rather than by window, and only the first
            // match is removed.
            var keyListener = keyListeners.FirstOrDefault(listener => listener.AreKeyAndViewModelEqual(keyGesture, ownerViewModel));
            if (keyListener == null)
            {
                Log.Info("Could not find key listener for specified gesture: {0}", keyGesture.Key);
                return;
            }

            keyListeners.Remove(keyListener);
            // The handler is detached only when no remaining listener uses the same window.
            if (!keyListeners.Any(listener => listener.Window == keyListener.Window))
            {
                Keyboard.RemoveKeyDownHandler(keyListener.Window, HandleKeyEvent);
            }
        }

        private void HandleKeyEvent(object sender, KeyEventArgs e)
        {
            var window = sender as DependencyObject;
            // Comparing the window keeps a gesture registered for one window from firing in
            // another.
            var listener = keyListeners.FirstOrDefault(kl => kl.KeyGesture.Matches(sender, e) && kl.Window == window);
            if (listener != null)
            {
                // The callback's return value sets Handled, so returning false lets the event keep
                // routing.
                e.Handled = listener.KeyDownFunction.Invoke();
            }
        }

        /// <summary>
        /// Recurses up through visual parents until a Window is found, and returns null if the root
        /// is reached without one.
        /// </summary>
        private static DependencyObject GetParentWindowObject(DependencyObject child)
        {
            if (child is Window)
            {
                return child;
            }
            var parent = VisualTreeHelper.GetParent(child);
            return parent != null ? (parent is Window ? parent : GetParentWindowObject(parent)) : null;
        }

        /// <summary>
        /// Links a gesture and its callback to the window it listens on and to the view model that
        /// registered it.
        /// </summary>
        private class KeyListener
        {
            public KeyListener(KeyGesture keyGesture, Func<bool> keyDownFunction, DependencyObject window, IViewModelBase ownerViewModel)
            {
                KeyGesture = keyGesture;
                KeyDownFunction = keyDownFunction;
                Window = window;
                OwnerViewModel = ownerViewModel;
            }

            public KeyGesture KeyGesture
            {
                get;
            }

            public Func<bool> KeyDownFunction
            {
                get;
            }

            public DependencyObject Window
            {
                get;
            }

            private IViewModelBase OwnerViewModel
            {
                get;
            }

            public bool AreKeyAndViewModelEqual(KeyGesture keyGesture, IViewModelBase viewModel)
            {
                return KeyGesture.Key == keyGesture.Key && KeyGesture.Modifiers == keyGesture.Modifiers && OwnerViewModel == viewModel;
            }

            public bool AreKeyAndWindowEqual(KeyGesture keyGesture, DependencyObject window)
            {
                return KeyGesture.Key == keyGesture.Key && KeyGesture.Modifiers == keyGesture.Modifiers && Window == window;
            }
        }
    }
}
