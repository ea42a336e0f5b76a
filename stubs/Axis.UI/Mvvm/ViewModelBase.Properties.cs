// Stand-in for the maker's Axis.UI MVVM library: property store with change notification, and
// the loaded/unloaded hooks of the view a view model is shown in.
namespace Axis.UI.Mvvm
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    public abstract partial class ViewModelBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Called by the view service once the view is loaded.</summary>
        public void OnLoaded() => OnLoadedAsync();

        public virtual Task OnLoadedAsync() => Task.CompletedTask;

        public virtual void OnUnloaded()
        {
        }

        protected T Get<T>([CallerMemberName] string propertyName = null)
            => values.TryGetValue(propertyName, out var value) ? (T)value : default;

        protected void Set<T>(T value, [CallerMemberName] string propertyName = null)
        {
            if (values.TryGetValue(propertyName, out var old) && Equals(old, value))
            {
                return;
            }

            values[propertyName] = value;
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
