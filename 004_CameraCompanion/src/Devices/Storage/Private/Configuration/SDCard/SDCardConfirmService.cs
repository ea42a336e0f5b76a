/*
 * Decides whether an SD card configuration change may go ahead, asking the user through a continue
 * warning. A pending encryption enable or disable takes priority and shows only the encryption
 * warning, worded for one or several cards. Otherwise the format warning is shown only when a disk
 * in use needs it. When no disk does, the method returns true without asking.
 */
using Axis.Vapix.Disks;
using CameraCompanion.Common.Service.Dialog;
using CameraCompanion.Devices.Storage.Private.Configuration.SDCard.Encryption;
using CameraCompanion.Devices.Storage.SDCard;
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard {
    internal class SDCardConfirmService : ISDCardConfirmService {
        private readonly ISDCardEncryptionActionGetter sdCardEncryptionActionGetter;
        private readonly IDoYouWantToContinueWarner doYouWantToContinueWarner;

        public SDCardConfirmService(
            ISDCardEncryptionActionGetter sdCardEncryptionActionGetter,
            IDoYouWantToContinueWarner doYouWantToContinueWarner) {
            this.sdCardEncryptionActionGetter = sdCardEncryptionActionGetter;
            this.doYouWantToContinueWarner = doYouWantToContinueWarner;
        }

        public bool ConfirmConfiguration(IDictionary<StorageConfiguration, IList<Cameras.Camera>> storageConfigurations,
            int numberOfSdCards,
            IReadOnlyList<ISDCardControlViewModel> sdCardControlViewModels) {
            // Any action other than None ends the check here, so the format warning is never shown
            // together with the encryption warning.
            var encryptionAction = sdCardEncryptionActionGetter.GetSDCardEncryptionAction();

            if (encryptionAction != EncryptionAction.None) {
                return ConfirmEncryptionToggling(encryptionAction, numberOfSdCards);
            }

            // A view model counts as in use when at least one of its slots is not an empty slot. A
            // view model with no slots at all is not counted, because All over an empty sequence
            // is true.
            var disksInUse = GetDisksInUse(sdCardControlViewModels);
            var showFormatWarning = disksInUse.Any(SdCardFormatWarningHelper.ShouldDisplayFormatWarning);

            // Short-circuits: with no warning needed it returns true, otherwise it returns the
            // user's answer to the format warning.
            return !showFormatWarning || doYouWantToContinueWarner.Warn(Properties.Resources.StorageDialogViewModel_FormattingSdCardTitle, Properties.Resources.FormatSDCardWarning);
        }

        private bool ConfirmEncryptionToggling(EncryptionAction encryptionAction, int numberOfSDCards) {
            return doYouWantToContinueWarner.Warn(Properties.Resources.SDCardEncryptionTitle,
                GetConfirmEncryptionTogglingMessage(encryptionAction, numberOfSDCards));
        }

        private static IReadOnlyList<Disk> GetDisksInUse(IReadOnlyList<ISDCardControlViewModel> sdCardControlViewModels) {
            return sdCardControlViewModels
                .Where(vm => !vm.SDCardSlots.All(slot => slot is EmptySDCardSlotViewModel))
                .Select(vm => vm.StorageConfiguration.Disk).ToList();
        }

        private static string GetConfirmEncryptionTogglingMessage(EncryptionAction encryptionAction, int numberOfSDCards) {
            // Every action other than Enable gets the disable wording.
            return encryptionAction == EncryptionAction.Enable ? GetEnableEncryptionConfirmationMessage(numberOfSDCards) : GetDisableEncryptionConfirmationMessage(numberOfSDCards);
        }

        private static string GetEnableEncryptionConfirmationMessage(int numberOfSDCards) {
            // Zero or one card picks the singular text, while two or more pick the plural.
            return numberOfSDCards <= 1 ? Properties.Resources.EnableSDcardEncryptionWarningSingle : Properties.Resources.EnableSDcardEncryptionWarning;
        }

        private static string GetDisableEncryptionConfirmationMessage(int numberOfSDCards) {
            return numberOfSDCards <= 1 ? Properties.Resources.DisableSDcardEncryptionWarningSingle : Properties.Resources.DisableSDcardEncryptionWarning;
        }
    }
}
