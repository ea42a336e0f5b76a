// Stand-in for the maker's Axis.UI MVVM library: window view model with a help button.
namespace Axis.UI.Mvvm
{
    using System.Windows.Input;

    public abstract partial class ExtendedWindowViewModelBase : WindowViewModelBase
    {
        protected ExtendedWindowViewModelBase()
        {
            HelpCommand = new RelayCommand(ShowHelp);
        }

        public ICommand HelpCommand { get; }

        protected virtual void ShowHelp()
        {
        }
    }
}
