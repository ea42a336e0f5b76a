// Stand-in for the maker's Axis.UI MVVM library: OK of a dialog validates, runs OnOkAsync (by
// default OnOk) and closes the dialog with result true when that returns true; DialogResultCommand
// closes it with the result given as parameter.
namespace Axis.UI.Mvvm
{
    using System.Threading.Tasks;
    using System.Windows.Input;

    public abstract partial class DialogViewModelBase : IDialogViewModelBase
    {
        protected DialogViewModelBase()
        {
            OkCommand = new RelayCommandAsync(OkAsync);
            DialogResultCommand = new RelayCommand(result => Close(result as bool?));
        }

        public ICommand OkCommand { get; }

        public ICommand DialogResultCommand { get; }

        protected virtual bool OnValidate()
        {
            return Validate();
        }

        protected virtual bool OnOk()
        {
            return true;
        }

        protected virtual Task<bool> OnOkAsync()
        {
            return Task.FromResult(OnOk());
        }

        private async Task OkAsync()
        {
            if (OnValidate() && await OnOkAsync())
            {
                Close(true);
            }
        }
    }
}
