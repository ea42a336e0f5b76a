/*
 * Wraps an SD card disk as usable storage information for the setup wizard. It exposes the disk id
 * and a display text that carries the formatted capacity only when the capacity is known.
 */
using Axis.Vapix.Disks;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.ReadyToInstall;
using CameraCompanion.Properties;
using System.Globalization;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Devices.Storage.SDCard
{
    internal class SdCardStorageInformation : UsableStorageInformation
    {
        public SdCardStorageInformation(Disk sdDisk)
        {
            RequiresNotNull(sdDisk);
            // Any disk that is not an SD card violates the contract, as does null.
            Requires(sdDisk.IsSDCard);

            SdDisk = sdDisk;
        }

        public override string DiskId
        {
            get { return this.SdDisk.Id; }
        }

        public override string StoragePresentationText
        {
            get
            {
                string sdStorageText;
                // A TotalSize of zero falls back to the text without a size.
                if (SdDisk.TotalSize != 0)
                {
                    sdStorageText = string.Format(CultureInfo.CurrentCulture, Resources.ReadyToInstall_StorageSD_With_Size,
                        StorageSizeFormatter.Format(this.SdDisk.TotalSize));
                }
                else
                {
                    sdStorageText = Resources.ReadyToInstall_StorageSD;
                }
                return sdStorageText;
            }
        }

        public Disk SdDisk { get; }
    }
}
