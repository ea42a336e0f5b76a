/*
 * Runs the whole feedback flow for a menu owner. It shows the feedback dialog with a view model
 * from the provider. If the user confirms, it sends the chosen category and message while a
 * progress dialog is shown, then reports success or failure in a message box. Only
 * FeedbackException is turned into the error message; anything else reaches the caller.
 */
using Axis.UI.Mvvm;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Properties;

namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
  /// <summary> Defines the <see cref="FeedbackService"/> class instance. </summary>
  internal class FeedbackService : IFeedbackService
  {
    #region Constructor

    /// <summary> Initializes an instance of type <see cref="FeedbackService"/>. </summary>
    public FeedbackService(IFeedbackSender feedbackSender, IViewService viewService, IProgressService progressService, Func<IFeedbackDialogViewModel> feedbackDialogViewModelProvider)
    {
      this.feedbackSender = feedbackSender;
      this.viewService = viewService;
      this.progressService = progressService;
      this.feedbackDialogViewModelProvider = feedbackDialogViewModelProvider;
    }
    #endregion

    #region IFeedbackService

    /// <inheritdoc />
    public async Task ShowFeedbackDialogAsync(IViewModelBase owner)
    {
      // The provider is called on each invocation, so each dialog is shown with whatever view
      // model it returns.
      var feedbackDialogViewModel = feedbackDialogViewModelProvider();
      var dialogResult = viewService.ShowDialog<FeedbackDialog>(owner, feedbackDialogViewModel);

      // ShowDialog returns a nullable bool; a false or null result ends the flow without sending.
      if (dialogResult == true)
      {
        try
        {
          // The send starts here and its task is handed to the progress dialog.
          // CancellationToken.None means the send cannot be cancelled from this flow.
          var task = feedbackSender.SendFeedbackAsync(feedbackDialogViewModel.CurrentItem.Category, feedbackDialogViewModel.Message, System.Threading.CancellationToken.None);
          await progressService.ShowProgressDialogAsync(owner, task, Resources.HelpButtonControlViewModel_Feedback,
            Resources.HelpButtonControlViewModel_FeedbackProgress);
          // Regex.Unescape turns escape sequences such as \n stored in the resource text into real
          // characters before display.
          viewService.ShowMessageBox(owner, Regex.Unescape(Resources.HelpButtonControlViewModel_FeedbackSent),
            Resources.HelpButtonControlViewModel_FeedbackSentTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (FeedbackException)
        {
          // Uses the same title as the success box, but with an error icon.
          viewService.ShowMessageBox(owner, Regex.Unescape(Resources.HelpButtonControlViewModel_FeedbackError),
            Resources.HelpButtonControlViewModel_FeedbackSentTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }
      }
    }
    #endregion

    #region Fields

    private readonly IFeedbackSender feedbackSender;
    private readonly IViewService viewService;
    private readonly IProgressService progressService;
    private readonly Func<IFeedbackDialogViewModel> feedbackDialogViewModelProvider;
    #endregion
  }
}
