using System.Collections.Generic;
using CameraCompanion.LiveView.FullScreen.Sequence.Private;

namespace CameraCompanion.LiveView.FullScreen.Sequence
{
    internal interface ISequenceControlViewModel
    {
        IEnumerable<ISequenceItemControlViewModel> SequenceItems { get; }

        ISequenceItemControlViewModel FirstSequenceItem { get; }

        ISequenceItemControlViewModel SecondSequenceItem { get; }

        bool IsShowingFirstSequenceItem { get; }

        void ChangeStretchMode(bool isStretching);

        void ChangeStreamQuality();
    }
}
