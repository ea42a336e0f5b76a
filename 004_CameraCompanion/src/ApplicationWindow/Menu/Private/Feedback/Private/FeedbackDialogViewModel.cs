using CameraCompanion.Properties;
using Common.Help;
using System.Collections.Generic;

namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
  #region FeedbackDialogViewModel

  /// <summary> Defines an <see cref="FeedbackDialogViewModel"/> class instance. An instance
  ///of which encapsulates the state for an <see cref="FeedbackDialog"/> window. </summary>
  internal class FeedbackDialogViewModel : HelpEnabledDialogViewModelBase, IFeedbackDialogViewModel
  {
    #region Constructor

    /// <summary> Initializes an instance of type <see cref="FeedbackDialogViewModel"/>. </summary>
    public FeedbackDialogViewModel(IHelpService helpService)
      : base(HelpId.LicenseDialog, helpService)
    {
      // Only these two categories can be chosen; the Error one causes a system report to be
      // attached when sending.
      FeedbackItems = new List<FeedbackItem>
      {
        new FeedbackItem(FeedbackCategory.Information, Resources.FeedbackItem_InfoTitle, Resources.FeedbackItem_InfoDescription),
        new FeedbackItem(FeedbackCategory.Error, Resources.FeedbackItem_ErrorTitle, Resources.FeedbackItem_ErrorDescription)
      };

      // The message is validated only once a category is selected, so an empty form does not show
      // a message error before a choice is made.
      RegisterValidators(() => Message, () => CurrentItem != null, new FeedbackValidator());
      RegisterValidators(() => CurrentItem, new FeedbackCategoryValidator());
    }
    #endregion

    #region IFeedbackDialogViewModel

    /// <summary> Gets a collection of predefined options for user feedback. </summary>
    public IEnumerable<FeedbackItem> FeedbackItems { get { return Get<IEnumerable<FeedbackItem>>(); } private set { Set(value); } }

    /// <summary> Gets or sets the selected feedback alternative. </summary>
    public FeedbackItem CurrentItem { get { return Get<FeedbackItem>(); } set { Set(value); if (string.IsNullOrWhiteSpace(Message) && CurrentItem == null) NotifyAllPropertiesChanged(); } }

    /// <summary> Gets a value that indicates whether message is empty. </summary>
    public bool IsMessageEmpty => string.IsNullOrWhiteSpace(Message);

    /// <summary> Gets or sets the feedback message. </summary>
    public string Message { get { return Get<string>(); } set { Set(value); NotifyAllPropertiesChanged(); } }

    #endregion
  }
  #endregion
}
