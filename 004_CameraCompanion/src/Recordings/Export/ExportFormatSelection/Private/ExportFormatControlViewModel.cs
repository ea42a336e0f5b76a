/*
 * Presents the stored export format as two mutually exclusive booleans for the view. Both getters
 * compare the same shared setting value against a different format. Setting either flag to true
 * replaces the setting's value with a new serializable object and raises change notifications so
 * both flags re-read it.
 */
using Axis.UI.Mvvm;
using CameraCompanion.Recordings.Export.Private;
using CameraCompanion.Recordings.Export.Private.RecordingExport;

namespace CameraCompanion.Recordings.Export.ExportFormatSelection.Private
{
    internal class ExportFormatControlViewModel : ViewModelBase
    {
        private readonly IExportFormatSetting exportFormatSetting;
        public ExportFormatControlViewModel(IExportFormatSetting exportFormatSetting)
        {
            this.exportFormatSetting = exportFormatSetting;
        }

        public bool IsAsfFormatSelected
        {
            get => exportFormatSetting.Value.ExportFormat == ExportFormat.Asf;
            set
            {
                // A false value writes nothing, so the setting always keeps one selected format.
                if (value)
                {
                    exportFormatSetting.Value = new ExportFormatSerializable { ExportFormat = ExportFormat.Asf };
                    // All properties are notified, not only this one, so the other flag's getter
                    // re-reads the new value.
                    NotifyAllPropertiesChanged();
                }
            }
        }

        public bool IsMp4FormatSelected
        {
            get => exportFormatSetting.Value.ExportFormat == ExportFormat.Mp4;
            set
            {
                if (value)
                {
                    exportFormatSetting.Value = new ExportFormatSerializable { ExportFormat = ExportFormat.Mp4 };
                    NotifyAllPropertiesChanged();
                }
            }
        }
    }
}
