// Stand-in for the maker's Axis.UI MVVM library: change notification raised with ready-made event arguments.
namespace Axis.UI.Mvvm
{
    using System.ComponentModel;

    public abstract partial class ViewModelBase
    {
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
    }
}
