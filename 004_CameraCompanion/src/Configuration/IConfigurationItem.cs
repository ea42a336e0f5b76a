/*
 * Declares a tracked configuration item with a title, a tooltip and a help id.
 */
namespace CameraCompanion.Configuration
{
    internal interface IConfigurationItem : global::Common.Telemetry.ITrackedItem
    {
        string Title { get; }

        string ToolTip { get; }

        global::Common.Help.HelpId HelpId { get; }
    }
}
