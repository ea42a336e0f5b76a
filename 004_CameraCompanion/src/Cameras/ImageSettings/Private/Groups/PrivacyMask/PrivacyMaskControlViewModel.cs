/*
 * Holds the state of the privacy mask settings group for the view and keeps it in step with the
 * camera. When the settings parse, the constructor builds a colour view model and one mask window
 * view model per parsed window, and wires the add and delete-all commands. Each add or delete
 * changes MaskWindows and raises property notifications before the privacy mask service call is
 * awaited, then undoes the change if the service reports failure. Setting Width rescales every
 * mask to the new view size, and IsSupported combines the parsed flag, a device check and the base
 * flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CameraCompanion.Cameras.ImageSettings.Private.Controls;
using CameraCompanion.Common.Service.Dialog;
using CameraCompanion.Properties;
using Axis.UI.Mvvm;

namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    internal class PrivacyMaskControlViewModel : ImageSettingsGroupViewModelBase<PrivacyMaskSettings>
    {
        /// <summary>
        /// Builds a mask window view model from its settings plus the delete command bound to that
        /// window's mask index.
        /// </summary>
        private readonly Func<MaskWindowSettings, ICommand, IMaskWindowViewModel> maskWindowViewModelProvider;
        private readonly IPrivacyMaskService privacyMaskService;
        private readonly IMaskWindowFactory maskWindowFactory;
        private readonly IDoYouWantToContinueWarner doYouWantToContinueWarner;
        private readonly bool isSupported;
        private readonly ImageIndex imageIndex;
        private readonly int maxNumberOfMaskWindows;

        public PrivacyMaskControlViewModel(
            ImageSettingsGroupParameters groupParameters,
            IImageSettingsGroupParser<PrivacyMaskSettings> parser,
            IPrivacyMaskViewModelsProvider privacyMaskViewModelsProvider,
            Func<MaskWindowSettings, ICommand, IMaskWindowViewModel> maskWindowViewModelProvider,
            IPrivacyMaskService privacyMaskService,
            IMaskWindowFactory maskWindowFactory,
            IDoYouWantToContinueWarner doYouWantToContinueWarner)
            : base(groupParameters, parser)
        {
            this.maskWindowViewModelProvider = maskWindowViewModelProvider;
            this.privacyMaskService = privacyMaskService;
            this.maskWindowFactory = maskWindowFactory;
            this.doYouWantToContinueWarner = doYouWantToContinueWarner;

            // After a parse error, Color, MaskWindows and both commands stay null, and the fields
            // below keep their defaults.
            if (ParseError)
                return;

            Color = privacyMaskViewModelsProvider.ProvideColorViewModel(ImageSettings);
            MaskWindows = new ObservableCollection<IMaskWindowViewModel>(ImageSettings.MaskWindows.Select(CreateMaskWindowViewModel));
            DeleteAllMaskWindowsCommand = new AsyncCommand(DeleteAllMaskWindowsAsync);
            AddMaskWindowCommand = new AsyncCommand(AddMaskWindowAsync);

            this.isSupported = this.ImageSettings.IsSupported;
            this.imageIndex = groupParameters.ImageIndex;
            this.maxNumberOfMaskWindows = this.ImageSettings.MaxNumberOfMaskWindows;

            // This overrides the parsed flag, so a device that fails the check is unsupported
            // whatever the camera reports.
            if (IsDeviceNotSupported(groupParameters))
                isSupported = false;
        }

        public double Width
        {
            get => Get<double>();
            // Only Width triggers rescaling, so a new Height takes effect at the next Width
            // assignment.
            set
            {
                Set(value);
                UpdateScaling();
            }
        }

        public double Height
        {
            get => Get<double>();
            set => Set(value);
        }

        public override string Name => Resources.ImageSettings_PrivacyMask;

        public override ImageSettingsGroup ImageSettingsGroup => ImageSettingsGroup.PrivacyMask;

        /// <summary>
        /// Both the flag from this group and the base class flag must be true.
        /// </summary>
        public override bool IsSupported
        {
            get => isSupported && base.IsSupported;
        }

        public EnumImageSettingViewModel Color { get; }

        public ObservableCollection<IMaskWindowViewModel> MaskWindows { get; }

        public IAsyncCommand DeleteAllMaskWindowsCommand { get; }

        public IAsyncCommand AddMaskWindowCommand { get; }

        /// <summary>
        /// With a maximum of 4 and 3 windows this is true; at 4 windows it becomes false.
        /// </summary>
        public bool CanAddMoreWindows => MaskWindows.Count < maxNumberOfMaskWindows;

        /// <summary>
        /// The null check lets this return false when the constructor stopped early after a parse
        /// error.
        /// </summary>
        public bool AnyMasks => MaskWindows?.Any() == true;

        /// <summary>
        /// The delete command captures the settings' mask index, so each window deletes itself
        /// through DeleteMaskWindowAsync.
        /// </summary>
        private IMaskWindowViewModel CreateMaskWindowViewModel(MaskWindowSettings maskWindowSettings)
            => maskWindowViewModelProvider.Invoke(maskWindowSettings, new AsyncCommand(() => DeleteMaskWindowAsync(maskWindowSettings.MaskIndex)));

        private async System.Threading.Tasks.Task DeleteMaskWindowAsync(MaskIndex maskIndex)
        {
            // Windows are matched by mask index. On failure the window is added back at the end of
            // the list, not at its old position.
            var maskWindow = MaskWindows.FirstOrDefault(viewModel => viewModel.MaskIndex == maskIndex);
            MaskWindows.Remove(maskWindow);
            NotifyAllPropertiesChanged();
            if (!await privacyMaskService.DeleteMaskWindowsAsync(maskIndex))
                MaskWindows.Add(maskWindow);
        }

        private async System.Threading.Tasks.Task DeleteAllMaskWindowsAsync()
        {
            if (!ConfirmDeleteAll())
                return;

            // Both arrays are copied before Clear, because the Select queries are lazy and would
            // see an empty collection afterwards.
            var maskIndexesToDelete = MaskWindows.Select(window => window.MaskIndex).ToArray();
            var viewModels = MaskWindows.Select(window => window).ToArray().ToList();
            MaskWindows.Clear();
            NotifyAllPropertiesChanged();

            // All indexes go to the service in one call, so the old list is restored only as a
            // whole.
            if (!await privacyMaskService.DeleteMaskWindowsAsync(maskIndexesToDelete))
                viewModels.ForEach(MaskWindows.Add);
        }

        private async System.Threading.Tasks.Task AddMaskWindowAsync()
        {
            // The new window gets the lowest free mask index and is sized against the group's
            // reference resolution.
            var maskWindowSettings = maskWindowFactory.CreateDefaultMaskWindowSettings(imageIndex, CalculateNextMaskIndex(), ImageSettings.ReferenceResolution);
            var newMask = CreateMaskWindowViewModel(maskWindowSettings);
            MaskWindows.Add(newMask);
            NotifyAllPropertiesChanged();

            if (!await privacyMaskService.AddMaskWindowAsync(maskWindowSettings))
                MaskWindows.Remove(newMask);
        }

        /// <summary>
        /// Returns the smallest index not in use, counting up from 0. With windows 0, 1 and 3
        /// present, it tests 0 and 1, finds 2 free and returns 2.
        /// </summary>
        private MaskIndex CalculateNextMaskIndex()
        {
            uint maskIndex = 0;
            while (MaskWindows.Any(maskWindow => (uint)maskWindow.MaskIndex == maskIndex))
                maskIndex++;
            return (MaskIndex)maskIndex;
        }

        private void UpdateScaling()
        {
            // Values are truncated before the check, so a width of 0.6 counts as zero and no
            // scaling happens.
            if ((int)Width == 0 || (int)Height == 0)
                return;

            foreach (IMaskWindowViewModel mask in MaskWindows)
                mask.Position.UpdateScaling(mask.NativeResolution, Width, Height);
        }

        private bool ConfirmDeleteAll()
            => doYouWantToContinueWarner.Warn(Resources.PrivacyMaskSettings_ConfirmDeleteAll_Title, Resources.PrivacyMaskSettings_ConfirmDeleteAll_Message);

        /// <summary>
        /// A device with several ports that is not a multiple-view device is treated as
        /// unsupported.
        /// </summary>
        private static bool IsDeviceNotSupported(ImageSettingsGroupParameters groupParameters)
            => groupParameters.DeviceInfo.IsMultiplePortDevice && !groupParameters.DeviceInfo.IsMultipleViewDevice;
    }
}
