using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
    internal interface IFeedbackSender
    {
        Task SendFeedbackAsync(FeedbackCategory category, string message, CancellationToken ct);
    }
}
