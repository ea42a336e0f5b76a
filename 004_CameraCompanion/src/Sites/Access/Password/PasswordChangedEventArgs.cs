/*
 * Event data raised after the application password is set; IsPasswordRemoved is true when the new
 * password equals DefaultAxisPassword.
 */
using System;

namespace CameraCompanion.Sites.Access.Password
{
    public class PasswordChangedEventArgs : EventArgs
    {
        public PasswordChangedEventArgs(bool isPasswordRemoved, string newPassword)
        {
            IsPasswordRemoved = isPasswordRemoved;
            NewPassword = newPassword;
        }

        public bool IsPasswordRemoved { get; private set; }

        public string NewPassword { get; private set; }
    }
}
