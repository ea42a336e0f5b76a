namespace Common.SystemServices
{
    /// <summary>
    /// Gets System information about physical dimensions of screen.
    /// </summary>
    public interface IScreenParameters
    {
        /// <summary>
        /// Gets the virtual screen left for the screen the window is on.
        /// </summary>
        double VirtualScreenLeft { get; }

        /// <summary>
        /// Gets the virtual screen top for the screen the window is on.
        /// </summary>
        double VirtualScreenTop { get; }

        /// <summary>
        /// Gets the virtual screen height for the screen the window is on.
        /// </summary>
        double VirtualScreenHeight { get; }

        /// <summary>
        /// Gets the virtual screen width for the screen the window is on.
        /// </summary>
        double VirtualScreenWidth { get; }

        /// <summary>
        /// Gets the Primary Screen Height.
        /// </summary>
        double PrimaryScreenWidth { get; }

        /// <summary>
        /// Gets the Primary Screen Width.
        /// </summary>
        double PrimaryScreenHeight { get; }

        /// <summary>
        /// Gets the height of the taskbar. The return value will be 0 if the task bar is autohidden.
        /// </summary>
        double TaskbarHeight { get; }

        /// <summary>
        /// Gets the width of the taskbar. The return value will be 0 if the task bar is autohidden.
        /// </summary>
        double TaskbarWidth { get; }
    }
}
