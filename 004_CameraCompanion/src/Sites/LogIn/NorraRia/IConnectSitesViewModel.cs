/*
 * View model for main-window content listing sites, exposing an observable collection of site view
 * models, change notification and help-source support.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Axis.UI.Mvvm;
using CameraCompanion.ApplicationWindow;
using CameraCompanion.Sites.LogIn.Private;
using Common.Help;

namespace CameraCompanion.Sites.LogIn.NorraRia
{
    internal interface IConnectSitesViewModel : IViewModelBase, INotifyPropertyChanged, IMainWindowContent,
        IHelpSource
    {
        ObservableCollection<SiteViewModel> Sites { get; }
    }
}
