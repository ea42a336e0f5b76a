// Stand-in for the maker's Axis.UI help viewer: view model of the help window.
namespace Axis.UI.Controls.HelpViewer
{
    using System;
    using Axis.UI.Mvvm;

    public interface IHelpDialogViewModel : IWindowViewModelBase
    {
        event EventHandler Unloaded;

        void Load(HelpDialogParameters parameters);
    }
}
