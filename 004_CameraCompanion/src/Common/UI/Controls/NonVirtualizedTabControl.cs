using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CameraCompanion.Common.UI.Controls
{
    /// <summary>
    /// A tab control that keeps the view of every tab once shown, instead of building the selected
    /// tab's view again on each switch: one content presenter per tab, only the selected one visible.
    /// </summary>
    public class NonVirtualizedTabControl : TabControl
    {
        private Grid itemsHolder;

        public NonVirtualizedTabControl()
        {
            ItemContainerGenerator.StatusChanged += (sender, e) =>
            {
                if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                {
                    UpdateSelectedItem();
                }
            };
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template's single content host is replaced by a grid that holds the tabs' presenters.
            if (GetTemplateChild("PART_SelectedContentHost") is ContentPresenter host && host.Parent is Decorator parent)
            {
                itemsHolder = new Grid();
                parent.Child = itemsHolder;
            }

            UpdateSelectedItem();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (itemsHolder == null)
            {
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                itemsHolder.Children.Clear();
            }
            else if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    itemsHolder.Children.Remove(FindPresenter(item));
                }
            }

            UpdateSelectedItem();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            UpdateSelectedItem();
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new NonVirtualizedTabControlAutomationPeer(this);
        }

        private void UpdateSelectedItem()
        {
            if (itemsHolder == null)
            {
                return;
            }

            var selected = SelectedItem;
            if (selected != null && FindPresenter(selected) == null)
            {
                var tabItem = selected as TabItem ?? ItemContainerGenerator.ContainerFromItem(selected) as TabItem;
                if (tabItem != null)
                {
                    itemsHolder.Children.Add(new ContentPresenter
                    {
                        Content = tabItem.Content ?? selected,
                        ContentTemplate = tabItem.ContentTemplate ?? ContentTemplate,
                        ContentTemplateSelector = ContentTemplateSelector,
                        Tag = selected,
                    });
                }
            }

            foreach (var presenter in itemsHolder.Children.OfType<ContentPresenter>())
            {
                presenter.Visibility = Equals(presenter.Tag, selected) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private ContentPresenter FindPresenter(object item)
        {
            return itemsHolder.Children.OfType<ContentPresenter>().FirstOrDefault(presenter => Equals(presenter.Tag, item));
        }
    }
}
