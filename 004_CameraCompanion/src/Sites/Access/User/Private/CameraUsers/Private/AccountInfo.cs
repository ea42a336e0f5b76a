/*
 * Records whether a camera account exists and, if it does, whether it has a password and may use
 * PTZ. The two constructors are the only way to set these flags.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Sites.Access.User.Private.CameraUsers.Private
{
    internal class AccountInfo
    {
        private readonly bool exists;
        private readonly bool hasPassword;
        private readonly bool canUsePtz;

        public AccountInfo(bool hasPassword, bool canUsePtz)
        {
            exists = true;
            this.hasPassword = hasPassword;
            this.canUsePtz = canUsePtz;
        }

        /// <summary>
        /// Requires exists to be false, so this describes a missing account, and HasPassword and
        /// CanUsePtz keep their default false.
        /// </summary>
        public AccountInfo(bool exists)
        {
            Parameter.Requires(!exists);
            this.exists = exists;
        }

        public bool Exists                   { get { return exists;                          } }
        public bool HasPassword              { get { return hasPassword;                     } }
        public bool CanUsePtz                { get { return canUsePtz;                       } }
    }
}
