/*
 * Sends a feedback mail with file attachments over SMTP and picks the server at send time. A ping
 * to the host from the mail server setting decides the route. If the host answers, mail goes to
 * that host and port without credentials. Otherwise it goes over SSL to the public server with the
 * user and password settings. Either way, each path is attached to the caller's message and the
 * send is awaited under the caller's token.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
    internal class MailingService : IMailingService
    {
        private const string AxisMailserver = "mail.example";
        private const string GmailServer = "smtp.gmail.com";
        private const int GmailPort = 587;
        private const int PingTimeout = 128;
        private const int MailTimeout = 5000;

        private readonly IFeedbackMailServerSetting feedbackMailServerSetting;
        private readonly IFeedbackMailUserSetting feedbackMailUserSetting;
        private readonly IFeedbackMailPasswordSetting feedbackMailPasswordSetting;

        /// <summary>
        /// The internal mail server is taken from a setting ("host" or "host:port", default the
        /// maker's server), so a run can point it at a server on this machine. The public server's
        /// account is taken from settings too, so no credential is kept in the program.
        /// </summary>
        public MailingService(IFeedbackMailServerSetting feedbackMailServerSetting, IFeedbackMailUserSetting feedbackMailUserSetting, IFeedbackMailPasswordSetting feedbackMailPasswordSetting)
        {
            this.feedbackMailServerSetting = feedbackMailServerSetting;
            this.feedbackMailUserSetting = feedbackMailUserSetting;
            this.feedbackMailPasswordSetting = feedbackMailPasswordSetting;
        }

        /// <summary>
        /// Text before the first colon: "relay:2525" gives "relay", and a value without a colon is
        /// used whole.
        /// </summary>
        private string MailServerHost => feedbackMailServerSetting.Value.Split(':')[0];

        /// <summary>
        /// Port after the colon, parsed invariantly, else 25: "relay:2525" gives 2525 and "relay"
        /// gives 25. A non-numeric port makes int.Parse throw FormatException.
        /// </summary>
        private int MailServerPort => feedbackMailServerSetting.Value.Contains(":") ? int.Parse(feedbackMailServerSetting.Value.Split(':')[1], System.Globalization.CultureInfo.InvariantCulture) : 25;

        public async Task SendMessageAsync(MailMessage message, IEnumerable<string> attachments, CancellationToken ct)
        {
            Parameter.RequiresNotNull(message, nameof(message));
            Parameter.RequiresNotNull(attachments, nameof(attachments));

            // The ping result picks the route, and the internal branch returns, so attachments are
            // added only once.
            if (await IsOnAxisNetworkAsync().ConfigureAwait(continueOnCapturedContext: false))
            {
                using (var axisSmtpClient = new SmtpClient(MailServerHost, MailServerPort))
                {
                    foreach (var attachment in attachments)
                    {
                        // Attachments are added to the caller's message itself, so sending that
                        // message again would add them a second time.
                        message.Attachments.Add(new Attachment(attachment));
                    }

                    // The lambda routes the send task through CleanupAsync, which awaits it and
                    // logs cancellation, I/O, SMTP and invalid-operation failures at debug level.
                    await axisSmtpClient.SendMailAsync(message).WithCancellationAsync(t => CleanupAsync(t).FailOnFaulted(), ct).ConfigureAwait(continueOnCapturedContext: false);
                    return;
                }
            }

            // Fallback route: SSL on port 587 with explicit credentials from the settings, never
            // the logged-on user's default credentials.
            var smtpClient = new SmtpClient
                             {
                                 Timeout = MailTimeout,
                                 Host = GmailServer,
                                 Port = GmailPort,
                                 EnableSsl = true,
                                 DeliveryMethod = SmtpDeliveryMethod.Network,
                                 UseDefaultCredentials = false,
                                 Credentials = new NetworkCredential(feedbackMailUserSetting.Value, feedbackMailPasswordSetting.Value)
                             };
            using (smtpClient)
            {
                foreach (var attachment in attachments)
                {
                    message.Attachments.Add(new Attachment(attachment));
                }
                
                await smtpClient.SendMailAsync(message).WithCancellationAsync(t => CleanupAsync(t).FailOnFaulted(), ct).ConfigureAwait(continueOnCapturedContext: false);
            }
        }
        
        private async Task<bool> IsOnAxisNetworkAsync()
        {
            try
            {
                // True only when a reply arrives with status Success; a timeout after 128 ms or an
                // unreachable host gives false.
                return (await new Ping().SendPingAsync(MailServerHost, PingTimeout)) is PingReply reply && reply.Status == IPStatus.Success;
            }
            catch (InvalidOperationException exception)
            {
                Log.Info("Axis mail server is not available. {0}", exception);
                return false;
            }
        }

        /// <summary>
        /// Awaits a send task and logs the four listed exception types at debug level; any other
        /// exception still faults the returned task.
        /// </summary>
        private static async Task CleanupAsync(Task task)
        {
            try
            {
                await task;
            }
            catch (OperationCanceledException exception)
            {
                Log.Debug(exception);
            }
            catch (System.IO.IOException exception)
            {
                Log.Debug(exception);
            }
            catch (SmtpException exception)
            {
                Log.Debug(exception);
            }
            catch (InvalidOperationException exception)
            {
                Log.Debug(exception);
            }
        }
    }
}
