// Stand-in for the maker's Axis.UI MVVM library: whether an item became selected or deselected.
namespace Axis.UI.Mvvm
{
    public enum SelectionAction
    {
        Selected,
        Deselected,
        Select = Selected,
    }
}
