// Stand-in for the maker's Axis.UI MVVM library: the view a view model is shown in.
namespace Axis.UI.Mvvm
{
    using System.Windows;

    public interface IView
    {
        FrameworkElement Element { get; }
    }
}
