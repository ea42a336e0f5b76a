// Stand-in for the maker's Axis.UI MVVM library: an item of a list that can be selected and made read-only.
namespace Axis.UI.Mvvm
{
    public abstract class SelectableItemViewModelBase : ViewModelBase
    {
        public bool IsSelected
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsReadOnly
        {
            get => Get<bool>();
            set => Set(value);
        }
    }
}
