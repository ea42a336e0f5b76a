// Stand-in for the maker's Axis.UI MVVM library: an observable collection that any thread may change.
namespace Axis.UI.Mvvm.ConcurrentObservableCollection
{
    using System.Collections.Generic;
    using System.Collections.Specialized;

    public interface IConcurrentObservableCollection<T> : ICollection<T>, INotifyCollectionChanged
    {
    }
}
