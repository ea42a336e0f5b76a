/*
 * Supplies the UI Automation peer for NonVirtualizedTabControl, reporting
 * "NonVirtualizedTabControl" as its class name and inheriting every other automation behavior from
 * FrameworkElementAutomationPeer.
 */
using System.Windows.Automation.Peers;
using JetBrains.Annotations;

namespace CameraCompanion.Common.UI.Controls
{
    public class NonVirtualizedTabControlAutomationPeer : FrameworkElementAutomationPeer
    {
        public NonVirtualizedTabControlAutomationPeer([NotNull] NonVirtualizedTabControl owner) : base(owner)
        {
        }

        protected override string GetClassNameCore()
        {
            return "NonVirtualizedTabControl";
        }
    }
}
