namespace Common.KeyboardManagement
{
    using System;
    using System.Windows.Input;
    using Axis.UI.Mvvm;

    /// <summary>
    /// Interface for the service related to global keyboard functionality.
    /// </summary>
    public interface IGlobalKeyboardService
    {
        /// <summary>
        /// Registers the main window. This needs to be done before using RegisterKeyListener.
        /// </summary>
        /// <param name="windowViewModel">The view model of the main window.</param>
        void RegisterMainWindow(IViewModelBase windowViewModel);

        /// <summary>
        /// Registers a function to be called when a given key gesture occurs.
        /// </summary>
        /// <param name="keyGesture">The key gesture to listen to.</param>
        /// <param name="keyDownFunction">The function to be called when the key gesture occurs. If it returns true, the KeyDown event will be set as handled.</param>
        /// <param name="viewModel">Optional parameter to specify that the keyGesture should only be listened to as long as the viewmodel is IsActive. </param>
        void RegisterKeyListener(KeyGesture keyGesture, Func<bool> keyDownFunction, IViewModelBase viewModel = null);

        /// <summary>
        /// Registers a function to be unregister a key gesture listener at a later time. It differentiates between adding a listener for the same gesture, based on the IViewModelBase entry.
        /// </summary>
        /// <param name="keyGesture">The key gesture to stop listening to.</param>
        /// <param name="viewModel">Optional parameter to specify that the keyGesture should only be listened to as long as the viewmodel is IsActive.</param>
        void UnregisterKeyListener(KeyGesture keyGesture, IViewModelBase viewModel = null);
    }
}
