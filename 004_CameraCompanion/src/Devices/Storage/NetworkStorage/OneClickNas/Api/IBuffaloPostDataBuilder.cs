using Axis.Core.Contracts;
using Axis.Core.Logging;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api
{
    /// <summary>
    /// The members of BuffaloPostDataBuilder that its callers use.
    /// </summary>
    internal interface IBuffaloPostDataBuilder
    {
        bool TryBuildApiUri(string address, uint port, out Uri uri);

        string BuildVerifyNasPostData();

        string BuildListUsersPostData(NasCredential adminCredential);

        string BuildListVolumesPostData(NasCredential adminCredential);

        string BuildGetShareInfoPostData(NasCredential adminCredential, string shareName);

        string BuildAddUsersPostData(NasCredential adminCredential, IEnumerable<NewNasUser> users);

        string BuildModifyUsersPostData(NasCredential adminCredential, IEnumerable<NewNasUser> users);

        string BuildChangePasswordPostData(NasCredential adminCredential, string userName, string password);

        string BuildDisableRecycleBinPostData(NasCredential adminCredential, string shareName);

        string BuildDeleteUsersPostData(NasCredential adminCredential, IEnumerable<string> usersToDelete);

        string BuildDeleteDirectoryPostData(NasCredential adminCredential, string shareName, string directoryPath);

        string HidePasswordsFromPostData(string postData);
    }
}
