// Stand-in for the maker's Axis.UI help viewer: keeps the page and title the help window shows.
namespace Axis.UI.Controls.HelpViewer
{
    using System;
    using System.ComponentModel;
    using Axis.UI.Mvvm;

    public class HelpDialogViewModel : WindowViewModelBase, IHelpDialogViewModel, INotifyPropertyChanged
    {
        public HelpDialogViewModel(HelpDialogParameters parameters)
        {
            Load(parameters);
        }

        public event EventHandler Unloaded;

        public event PropertyChangedEventHandler PropertyChanged;

        public HelpDialogParameters Parameters { get; private set; }

        public void Load(HelpDialogParameters parameters)
        {
            Parameters = parameters;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Parameters)));
        }

        internal void OnUnloaded() => Unloaded?.Invoke(this, EventArgs.Empty);
    }
}
