/*
 * Holds the account state of one device. It carries either the operator and viewer AccountInfo
 * from a successful read, or an error flag with both accounts left null. The error constructor
 * always sets HasError to true.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Sites.Access.User.Private.CameraUsers.Private
{
   internal class AccountStatesResult
   {
      private readonly AccountInfo operatorAccount;
      private readonly AccountInfo viewerAccount;
      private readonly bool hasError;

      public AccountStatesResult(AccountInfo operatorAccount, AccountInfo viewerAccount)
      {
         this.operatorAccount = operatorAccount;
         this.viewerAccount = viewerAccount;
      }

      public AccountStatesResult(bool hasError)
      {
         hasError.Requires();
         this.hasError = true;
      }

      public AccountInfo Operator => operatorAccount;
      public AccountInfo Viewer => viewerAccount;
      public bool HasError => hasError;
   }
}
