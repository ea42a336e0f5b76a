using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Axis.UI.Mvvm;

namespace CameraCompanion.Sites.LogIn
{
    /// <summary>
    /// One site in a site list; its delete command hands the site id to the list owner, which asks
    /// the user and removes the entry.
    /// </summary>
    internal class SiteViewModel : ViewModelBase
    {
        public SiteViewModel(Site site, Func<Guid, Task> deleteFuncAsync)
        {
            Site = site;
            DeleteCommand = new RelayCommandAsync(() => deleteFuncAsync(site.Id));
        }

        public Site Site { get; }

        public string Name => Site.Name;

        public ICommand DeleteCommand { get; }

        public override string ToString() => Name;
    }
}
