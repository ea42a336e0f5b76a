using System.Collections.Generic;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
    internal interface IMailingService
    {
        Task SendMessageAsync(MailMessage message, IEnumerable<string> attachments, CancellationToken ct);
    }
}
