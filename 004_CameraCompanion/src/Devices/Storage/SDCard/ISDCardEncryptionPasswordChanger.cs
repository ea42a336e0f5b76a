using Axis.Vapix.Disks;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage.Disks;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using System;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Devices.Storage.SDCard
{
    /// <summary>
    /// The members of SDCardEncryptionPasswordChanger that its callers use.
    /// </summary>
    internal interface ISDCardEncryptionPasswordChanger
    {
        Task ChangePasswordAsync(Device device, String oldPassphrase, String newPassphrase);
    }
}
