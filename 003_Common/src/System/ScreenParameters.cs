/*
 * Exposes WPF SystemParameters screen metrics, in device-independent units, through an interface.
 * The two taskbar values are derived from the primary screen size and the work area.
 */
using System.Windows;

namespace Common.SystemServices
{
    internal class ScreenParameters : IScreenParameters
    {
        public double VirtualScreenTop => SystemParameters.VirtualScreenTop;
        public double VirtualScreenLeft => SystemParameters.VirtualScreenLeft;
        public double VirtualScreenWidth => SystemParameters.VirtualScreenWidth;
        public double VirtualScreenHeight => SystemParameters.VirtualScreenHeight;
        public double PrimaryScreenWidth => SystemParameters.PrimaryScreenWidth;
        public double PrimaryScreenHeight => SystemParameters.PrimaryScreenHeight;
        /// <summary>
        /// This is the primary screen height minus the work-area height, so a taskbar docked at a
        /// side gives about zero here and shows in TaskbarWidth instead.
        /// </summary>
        public double TaskbarHeight => SystemParameters.PrimaryScreenHeight - SystemParameters.WorkArea.Height;
        public double TaskbarWidth => SystemParameters.PrimaryScreenWidth - SystemParameters.WorkArea.Width;
    }
}
