using System.Collections.Generic;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api;

namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas
{
    /// <summary>
    /// What an automatically configured NAS is to hold: one user per remaining camera with its
    /// share of the volume as quota. Token and Users are null unless NasCommunicationResult is Ok.
    /// </summary>
    internal class NasConfiguration
    {
        public NasConfiguration(NasCommunicationResult nasCommunicationResult, NasDeviceToken token = null, string shareName = null, IReadOnlyList<NewNasUser> users = null)
        {
            NasCommunicationResult = nasCommunicationResult;
            Token = token;
            ShareName = shareName;
            Users = users;
        }

        public NasCommunicationResult NasCommunicationResult { get; }

        public NasDeviceToken Token { get; }

        public string ShareName { get; }

        public IReadOnlyList<NewNasUser> Users { get; }
    }
}
