using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
  /// <summary> Defines an <see cref="FeedbackItem"/> class instance. An instance
  /// of which contains relevant information of feedback item. </summary>
  internal class FeedbackItem
  {
    #region Constructor

    /// <summary> Initializes an instance of type <see cref="FeedbackItem"/>. </summary>
    public FeedbackItem(FeedbackCategory category, string content, string inputInformation)
    {
      // Both texts are shown in the dialog, so blank values are rejected at construction.
      RequiresNotNullOrWhiteSpace(content);
      RequiresNotNullOrWhiteSpace(inputInformation);

      Category = category;
      Content = content;
      InputInformation = inputInformation;
    }

    #endregion

    #region FeedbackItem

    /// <summary> Gets the feedback category. </summary>
    public FeedbackCategory Category { get; }

    /// <summary> Gets the feedback content. </summary>
    public string Content { get; }

    /// <summary> Gets the feedback information about input. </summary>
    public string InputInformation { get; }
    #endregion
  }
}
