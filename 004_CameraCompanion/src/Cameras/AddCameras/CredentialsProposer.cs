using System.Collections.Generic;
using System.Net;
using Axis.Core.Contracts;
using CameraCompanion.Sites.Access.Password;
using global::Common;
using global::Common.Settings;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    /// Provides list of credentials which could be used as initial off-boarding/first-contact credentials for cameras
    /// </summary>
    /// <remarks>
    /// Order of elements provided is important - client code should run throught the provided list in given order trying
    /// each of the credential use with unreachable camera.
    /// 
    /// <para>
    /// Offboarding/first contact credentials are those credentials which came from the factory or those which were created
    /// by certain versions of the software when active onboarding was not a case and no random passwords were generated. 
    /// </para>
    /// </remarks>
    class CredentialsProposer : ICredentialsProposer
    {
        private readonly IAdminUserNameSetting adminUserNameSetting;

        /// <summary>
        /// Initializes new instance of the <see cref="CredentialsProposer"/> class
        /// </summary>
        /// <param name="adminUserNameSetting">Setting which controls the name of the admin user
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when <paramref name="adminUserNameSetting"/> is <c>null</c>
        /// </exception>
        public CredentialsProposer(IAdminUserNameSetting adminUserNameSetting)
        {
            Parameter.RequiresNotNull(adminUserNameSetting, "adminUserNameSetting");

            this.adminUserNameSetting = adminUserNameSetting;
        }

        /// <see cref="ICredentialsProposer.CreateSuggestedCredentials"/>
        public IList<NetworkCredential> CreateSuggestedCredentials(string password, bool includeDefaultPassword)
        {
            // Callers try these in list order, so the supplied password is attempted before any
            // factory default. Both user names are tried with each password.
            var result = new List<NetworkCredential>
            {
                new NetworkCredential(DefaultCredentials.AxisUserName, password),
                new NetworkCredential(adminUserNameSetting.Value, password)
            };

            // Defaults go last: two more entries, giving four credentials in total instead of two.
            if (includeDefaultPassword)
            {
                result.Add(new NetworkCredential(DefaultCredentials.AxisUserName, DefaultCredentials.DefaultAxisPassword));
                // The admin user name comes from a setting and is read on each call, so changes
                // apply to later proposals.
                result.Add(new NetworkCredential(adminUserNameSetting.Value, DefaultCredentials.DefaultAxisPassword));
            }

            return result;
        }
    }
}
