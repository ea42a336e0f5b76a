/*
 * Supplies the UI Automation peers for TouchSafeListView. The list peer always reports a fixed
 * name and builds one TouchSafeListItemAutomationPeer for each item it is asked about. Each item
 * peer presents itself to automation clients as a Text element with the class name ListViewItem,
 * and takes its name from the item itself.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CameraCompanion.Configuration.Private.Controls
{
    internal class TouchSafeListItemAutomationPeer : ItemAutomationPeer
    {
        private const string Name = "TouchSafeListViewItem";
        private const string ClassName = "ListViewItem";
        public TouchSafeListItemAutomationPeer(object item, ItemsControlAutomationPeer itemsControlAutomationPeer) : base(item, itemsControlAutomationPeer)
        {
        }

        protected override string GetNameCore()
        {
            // The constant name is used only when the item is null; otherwise the name is whatever
            // the item's ToString returns.
            return this.Item != null ? this.Item.ToString() : Name;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Items are reported as plain text elements, not as list items, even though the class
            // name still says ListViewItem.
            return AutomationControlType.Text;
        }

        protected override string GetClassNameCore()
        {
            return ClassName;
        }
    }

    internal class TouchSafeListViewAutomationPeer : ItemsControlAutomationPeer
    {
        private const string Name = "TouchSafeListView";
        
        public TouchSafeListViewAutomationPeer(ItemsControl owner) : base(owner)
        {
        }

        protected override string GetNameCore()
        {
            return Name;
        }

        /// <summary>
        /// Called by the base peer for each item; each call hands this peer in as the parent of the
        /// new item peer.
        /// </summary>
        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            return new TouchSafeListItemAutomationPeer(item, this);
        }
    }
}
