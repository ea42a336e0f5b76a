using System.Collections.ObjectModel;

namespace CameraCompanion.LiveView.FullScreen.Split.Private
{
    internal interface ISplitControlViewModel
    {
        ObservableCollection<ISplitItemControlViewModel> SplitItems { get; }

        ISplitItemControlViewModel SelectedItem { get; set; }

        void ChangeStretchMode(bool isStretching);

        void ChangeStreamQuality();
    }
}
