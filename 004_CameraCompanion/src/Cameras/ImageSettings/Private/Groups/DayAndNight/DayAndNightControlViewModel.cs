/*
 * Presents the day and night group. The provider supplies the IR cut filter and night threshold
 * view models, both built from the base class's ImageSettings. Whenever the IR cut filter view
 * model raises PropertyChanged, this view model announces that all its properties changed. That
 * makes bindings re-read IsIrCutFilterSetToAuto, which is derived from the filter value.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.DayAndNight
{
    using Axis.UI.Mvvm;

    using CameraCompanion.Cameras.ImageSettings.Private.Controls;
    using CameraCompanion.Properties;

    internal class DayAndNightControlViewModel : ImageSettingsGroupViewModelBase<DayAndNightSettings>
    {
        public DayAndNightControlViewModel(
            ImageSettingsGroupParameters groupParameters,
            DayAndNightSettingsParser parser,
            IDayAndNightSettingsViewModelsProvider provider)
                    : base(groupParameters, parser)
        {
            IrCutFilter = provider.ProvideIrCutFilterViewModel(ImageSettings);
            NightThreshold = provider.ProvideNightThresholdViewModel(ImageSettings);

            // Any property change on the filter, not only a value change, triggers a full refresh
            // of this view model.
            IrCutFilter.PropertyChanged += (sender, args) => NotifyAllPropertiesChanged();
        }

        public override string Name => Resources.ImageSettings_DayAndNight;
        public override ImageSettingsGroup ImageSettingsGroup => ImageSettingsGroup.DayAndNight;

        /// <summary>
        /// This is an exact, case-sensitive comparison with "auto", the raw value
        /// IrCutFilterTranslations shows as automatic. A null Value yields false.
        /// </summary>
        public bool IsIrCutFilterSetToAuto => IrCutFilter.Value == "auto";
        public EnumImageSettingViewModel IrCutFilter { get; }
        public IntegerImageSettingViewModel NightThreshold { get; }
    }
}
