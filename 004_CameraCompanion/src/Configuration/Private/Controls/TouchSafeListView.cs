/*
 * A ListView whose only change is to supply TouchSafeListViewAutomationPeer as its UI Automation
 * peer.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CameraCompanion.Configuration.Private.Controls
{
    internal class TouchSafeListView : ListView
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new TouchSafeListViewAutomationPeer(this);
        }
    }
}
