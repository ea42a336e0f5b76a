/*
 * Builds and sends one feedback e-mail per call to SendFeedbackAsync. The user's account info
 * becomes the subject line and the message becomes the body. For error feedback a system report is
 * first written to the temp folder and attached. Expected send failures are logged and rethrown as
 * FeedbackException. A report that was generated is deleted afterwards, whether or not the send
 * succeeded.
 */
using Axis.Core.Logging;
using CameraCompanion.ApplicationWindow.Menu.Private.SystemReport;
using CameraCompanion.SignIn.SolmeBex.UserAccount;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
  /// <summary> Defines an <see cref="FeedbackSender"/> class instance. An instance of which
  /// is used to send e-mail feedback. </summary>
  internal class FeedbackSender : IFeedbackSender
  {
    #region Constructor

    /// <summary> Initializes an instance of type <see cref="FeedbackSender"/>. </summary>
    public FeedbackSender(ISystemReportService systemReportService, IUserService userService, IMailingService mailingService, IFileOperations fileOperations)
    {
      this.systemReportService = systemReportService;
      this.userService = userService;
      this.mailingService = mailingService;
      this.fileOperations = fileOperations;
    }
    #endregion

    #region IFeedbackSender

    /// <inheritdoc />
    public async Task SendFeedbackAsync(FeedbackCategory category, string message, CancellationToken ct)
    {
      // Declared outside the try so the finally block can tell whether a report file exists that
      // needs deleting.
      var reportFinished = false;
      var path = string.Empty;
      // Stays empty for non-error feedback, so the mailing service gets an empty attachment list
      // rather than null.
      IList<string> paths = new List<string>();
      try
      {
        // ConfigureAwait(true) resumes on the captured context for each of the awaits that follow.
        var userInfo = await userService.GetUserAccountInfoAsync(ct).ConfigureAwait(true);

        // Fills the Subject template as header, first name, last name and address in angle
        // brackets. With Error feedback and a blank e-mail this gives "[ERROR] first last <Not
        // logged in>".
        var subject = string.Format(CultureInfo.InvariantCulture, Subject,
            GetCategoryHeader(category), userInfo.FirstName, userInfo.LastName, string.IsNullOrWhiteSpace(userInfo.Email) ? DefaultEmail : userInfo.Email);

        var fromAddress = new MailAddress(FromAddress, FromDisplayName, Encoding.UTF8);
        var toAddress = new MailAddress(ToAddress);

        // The using block disposes the message once SendMessageAsync has completed or thrown.
        using (var mail = new MailMessage(fromAddress, toAddress)
        {
          Subject = subject,
          Body = message,
          BodyEncoding = Encoding.UTF8,
          SubjectEncoding = Encoding.UTF8
        })
        {
          if (category == FeedbackCategory.Error)
          {
            // The report always goes to the same temp-folder path, and that path is the one the
            // finally block deletes.
            path = Path.Combine(Path.GetTempPath(), ReportName);
            reportFinished = await systemReportService.GenerateSystemReportAsync(path, ct, false).ConfigureAwait(true);

            // A report that did not finish is not attached; the mail is still sent without it.
            if (reportFinished)
            { 
              paths.Add(path);
            }
          }

          await mailingService.SendMessageAsync(mail, paths, ct).ConfigureAwait(true);
        }
      }
      catch (IOException ex)
      {
        // IO, SMTP and invalid-operation failures are each logged and wrapped in
        // FeedbackException, which FeedbackService catches to show its error box. Other exception
        // types, such as cancellation, propagate unwrapped.
        Log.Warn("Unable to send email {0}", ex);
        throw new FeedbackException("Unable to send email", ex);
      }
      catch (SmtpException ex)
      {
        Log.Warn("Unable to send email {0}", ex);
        throw new FeedbackException("Unable to send email", ex);
      }
      catch (InvalidOperationException ex)
      {
        Log.Warn("Unable to send email {0}", ex);
        throw new FeedbackException("Unable to send email", ex);
      }
      finally
      {
        // Runs on success, on a wrapped failure and on any other exception, so a finished report
        // is always removed from the temp folder.
        if (reportFinished)
        {
          fileOperations.RemoveFile(path);
        }
      }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Maps the category to the subject tag; any value other than Information or Error gets
    /// DefaultHeader.
    /// </summary>
    private static string GetCategoryHeader(FeedbackCategory category)
    {
      switch (category)
      {
        case FeedbackCategory.Information:
          return InfoHeader;
        case FeedbackCategory.Error:
          return ErrorHeader;
        default:
          return DefaultHeader;
      }
    }
    #endregion

    #region Fields

    private const string FromAddress = "feedback.sender@mail.example";
    private const string FromDisplayName = "Customer Feedback";
    private const string ToAddress = "feedback@company.example";

    private const string InfoHeader = "[INFO]";
    private const string ErrorHeader = "[ERROR]";
    private const string DefaultHeader = "[UNKNOWN]";
    /// <summary>
    /// Placeholders are {0} header, {1} first name, {2} last name and {3} e-mail or DefaultEmail.
    /// </summary>
    private const string Subject = "{0} {1} {2} <{3}>";
    
    private const string DefaultEmail = "Not logged in";

    private const string ReportName = "server_report.zip";

    private readonly ISystemReportService systemReportService;
    private readonly IUserService userService;
    private readonly IMailingService mailingService;
    private readonly IFileOperations fileOperations;
    #endregion
  }
}
