// Stand-in for the maker's Axis.UI MVVM library: position and state of the window, bound by it.
namespace Axis.UI.Mvvm
{
    using System.Windows;

    public abstract partial class ExtendedWindowViewModelBase
    {
        public double Top
        {
            get => Get<double>();
            set => Set(value);
        }

        public double Left
        {
            get => Get<double>();
            set => Set(value);
        }

        public WindowState State
        {
            get => Get<WindowState>();
            set => Set(value);
        }
    }
}
