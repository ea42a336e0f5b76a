/*
 * Carries a device, its network share and an NVR device as one unit whose properties cannot be
 * reassigned. Null is rejected for any of the three at construction.
 */
using System;
using System.Runtime.CompilerServices;
using Axis.Core.Contracts;
using Axis.Vapix.Shares;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Private
{
    internal class ConvertShareModel
    {
         public ConvertShareModel(Device device, NetworkShare networkShare, Device nvrDevice)
         {
             Parameter.RequiresNotNull(device);
             Parameter.RequiresNotNull(networkShare);
             Parameter.RequiresNotNull(nvrDevice);
             
             Device = device;
             NetworkShare = networkShare;
             NvrDevice = nvrDevice;
         }

        public Device Device { get; }

        public NetworkShare NetworkShare { get; }

        public Device NvrDevice { get; }


        public override string ToString()
        {
            // Formats with the invariant culture so that the text, including the share id, does
            // not vary with the machine's locale.
            return FormattableString.Invariant($"{Device} with share id {NetworkShare.ShareId}");
        }
    }
}
