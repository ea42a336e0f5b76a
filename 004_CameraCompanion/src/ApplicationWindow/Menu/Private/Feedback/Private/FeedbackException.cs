using System;
using System.Runtime.Serialization;

namespace CameraCompanion.ApplicationWindow.Menu.Private.Feedback.Private
{
  /// <summary> Defines an <see cref="FeedbackException"/> type instance. An instance of which is
  /// thrown to signal that there has been an unrecoverable exception during feedback submittion. </summary>
  [Serializable]
  internal class FeedbackException : Exception
  {
    #region Constructor

    /// <summary> Initializes a new instance of type <see cref="FeedbackException"/>. </summary>
    public FeedbackException(string message = null, Exception innerException = null) : base(message, innerException)
    {
    }

    /// <summary>
    /// This constructor is needed for the Serializable exception to be deserialized.
    /// </summary>
    protected FeedbackException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
    #endregion
  }
}
