/*
 * Replaces the list's default WPF automation peer so that automation clients see a list with a
 * fixed name whose items each report as plain text named by the item's ToString. The list's peer
 * creates one item peer per bound item, and each item peer reports the fixed class name
 * "ListViewItem".
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CameraCompanion.Configuration.Private.Cameras.Private
{
    internal class TouchSafeListView : ListView
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Every automation query on this control starts from this peer, so the item behaviour
            // below depends on it being returned here.
            return new TouchSafeListViewAutomationPeer(this);
        }
    }

    internal class TouchSafeListItemAutomationPeer : ItemAutomationPeer
    {
        private const string Name = "TouchSafeListViewItem";
        private const string ClassName = "ListViewItem";

        public TouchSafeListItemAutomationPeer(object item, ItemsControlAutomationPeer itemsControlAutomationPeer) : base(item, itemsControlAutomationPeer)
        {

        }

        protected override string GetNameCore()
        {
            // A null item falls back to the constant name, so the reported name is never null.
            return this.Item != null ? this.Item.ToString() : Name;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Items report the Text control type instead of the list-item type the default peer
            // would give them.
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
        /// Called for each item in the list, so every item gets the text-style peer.
        /// </summary>
        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            return new TouchSafeListItemAutomationPeer(item, this);
        }
    }
}
