using System.Collections.Generic;
using Axis.UI.Mvvm;

namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
    internal interface IFeedbackDialogViewModel : IViewModelBase
    {
        IEnumerable<FeedbackItem> FeedbackItems { get; }

        FeedbackItem CurrentItem { get; set; }

        bool IsMessageEmpty { get; }

        string Message { get; set; }
    }
}
