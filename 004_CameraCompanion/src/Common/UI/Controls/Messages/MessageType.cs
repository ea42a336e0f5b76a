/*
 * Lists message kinds; Custom is the default zero value.
 */
namespace CameraCompanion.Common.UI.Controls.Messages
{
    public enum MessageType
    {
        Custom,
        Information,
        Warning,
        Error,
        Modest,
    }
}
