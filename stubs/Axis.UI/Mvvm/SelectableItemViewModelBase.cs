// Stand-in for the maker's Axis.UI MVVM library: an item of a list that can be selected and made read-only.
namespace Axis.UI.Mvvm
{
    public abstract class SelectableItemViewModelBase : ViewModelBase, ISelectable
    {
        public event System.EventHandler<SelectedStateChangedEventArgs> IsSelectedChanged;

        public bool IsSelected
        {
            get => Get<bool>();
            set
            {
                if (Set(value))
                {
                    IsSelectedChanged?.Invoke(this, new SelectedStateChangedEventArgs(value ? SelectionAction.Selected : SelectionAction.Deselected));
                }
            }
        }

        public bool IsReadOnly
        {
            get => Get<bool>();
            set => Set(value);
        }
    }
}
