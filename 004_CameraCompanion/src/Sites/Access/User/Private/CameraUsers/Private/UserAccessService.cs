/*
 * Runs account operations on every known device and combines the per-device outcomes into one
 * answer. The devices are the cameras, deduplicated by serial number, plus the NVR devices. Each
 * operation starts one task per device through the account service at once, then uses
 * ContinueWhenAll to build the result only after all of them finish. Reads merge into one state
 * per account type. Writes and removals return the cameras on devices where the operation failed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Core.Threading;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Nvr;
using Common.Extensions;

namespace CameraCompanion.Sites.Access.User.Private.CameraUsers.Private
{
   internal class UserAccessService : IUserAccessService
   {
      private readonly ICameraService cameraService;
      private readonly IAccountService accountService;
      private readonly INvrService nvrService;

      public UserAccessService(
         ICameraService cameraService,
         IAccountService accountService,
         INvrService nvrService)
      {
         this.cameraService = cameraService;
         this.accountService = accountService;
         this.nvrService = nvrService;
      }

      public Task<UserAccounts> GetAccountStatesAsync()
      {
         // ToArray starts every device read immediately. With no devices there is nothing to wait
         // for, so both accounts are reported as existing on no cameras.
         var getAccountTasks = GetDevices().Select(device => accountService.GetAccountStatesAsync(device)).ToArray();
         if (!getAccountTasks.Any())
            return TaskBuilder.FromResult(new UserAccounts(
               new UserAccount(AccountExist.OnNoCameras, false, false),
               new UserAccount(AccountExist.OnNoCameras, false, false)));

         return Task.Factory.ContinueWhenAll(getAccountTasks, GetAccumulatedAccountStates);
      }

      public Task<AccountOperationResult> AddOrUpdateOperatorAccountAsync(string newPassword, bool hasPtzAccess)
      {
         // The dictionary keeps each device paired with its task, so the continuation can tell
         // which devices returned false.
         var results = GetDevices().ToDictionary(
            device => device,
            device => accountService.AddOrUpdateOperatorAccountAsync(device, newPassword, hasPtzAccess));

         return Task.Factory.ContinueWhenAll(results.Values.ToArray(), tasks => GetAccountOperationResult(results));
      }

      public Task<AccountOperationResult> AddOrUpdateViewerAccountAsync(string newPassword, bool hasPtzAccess)
      {
         var results = GetDevices().ToDictionary(
            device => device,
            device => accountService.AddOrUpdateViewerAccountAsync(device, newPassword, hasPtzAccess));

         return Task.Factory.ContinueWhenAll(results.Values.ToArray(), tasks => GetAccountOperationResult(results));
      }

      public async Task<AccountOperationResult> RemoveOperatorAccountAsync()
      {
         var results = accountService.RemoveOperatorAccounts(GetDevices());

         var accountOperationResult = await Task.Factory.ContinueWhenAll(
            results.Values.ToArray(),
            tasks => GetAccountOperationResult(results));

         return accountOperationResult;
      }

      public async Task<AccountOperationResult> RemoveViewerAccountAsync()
      {
         var results = accountService.RemoveViewerAccounts(GetDevices());

         return await Task.Factory.ContinueWhenAll(results.Values.ToArray(),
                                                   tasks => GetAccountOperationResult(results));
      }

      private IEnumerable<Device> GetDevices()
      {
         // Duplicates are removed among cameras and among NVRs separately, so Concat keeps a
         // device that appears in both lists. The sequence is lazy and is rebuilt on each call.
         var cameraDevices = cameraService.Cameras.DistinctBy(c => c.SerialNumber).Select(c => c.Device);
         var nvrDevices = nvrService.Devices.DistinctBy(d => d.SerialNumber);

         return cameraDevices.Concat(nvrDevices);
      }

      private AccountOperationResult GetAccountOperationResult(Dictionary<Device, Task<bool>> results)
      {
         var cameras = new List<Cameras.Camera>();

         // Reading Result here does not block, because the continuation runs only after every task
         // has completed. An exception other than a caught VapixException inside a task would be
         // rethrown here.
         foreach (var task in results.Where(task => !task.Value.Result))
         {
            cameras.AddRange(cameraService.GetCamerasForDevice(task.Key.SerialNumber));
         }
         return new AccountOperationResult(cameras);
      }

      private AccountOperationResult GetAccountOperationResult(Dictionary<Device, Task<RemoveAccountResult>> results)
      {
         var cameras = new List<Cameras.Camera>();
         // NoSuchUser counts as success, so only Failed devices add their cameras to the result.
         foreach (var task in results.Where(task => task.Value.Result == RemoveAccountResult.Failed))
         {
            cameras.AddRange(cameraService.GetCamerasForDevice(task.Key.SerialNumber));
         }
         return new AccountOperationResult(cameras);
      }

      private static UserAccounts GetAccumulatedAccountStates(IEnumerable<Task<AccountStatesResult>> resultTasks)
      {
         // Devices whose read failed are dropped. Only when every device failed is the state
         // reported as existing on no cameras.
         if (resultTasks.All(task => task.Result.HasError))
         {
            Log.Info("Could not get account state from any camera.");
            return new UserAccounts(new UserAccount(AccountExist.OnNoCameras, false, false),
                                    new UserAccount(AccountExist.OnNoCameras, false, false));
         }

         // validResults is a lazy query, so it is filtered again for each of the two projections
         // below.
         var validResults = resultTasks.Where(task => !task.Result.HasError).Select(task => task.Result);

         var operatorAccount = GetAccountState(validResults.Select(result => result.Operator));
         var viewerAccount = GetAccountState(validResults.Select(result => result.Viewer));
         return new UserAccounts(operatorAccount, viewerAccount);
      }

      private static UserAccount GetAccountState(IEnumerable<AccountInfo> accounts)
      {
         // PTZ access and password are true if any device reports them. For existence, an account
         // present on devices A and B but missing on C gives OnSomeCameras, and one missing on all
         // of them gives OnNoCameras.
         var canUsePtz = accounts.Any(account => account.CanUsePtz);
         var hasPassword = accounts.Any(account => account.HasPassword);

         if (accounts.All(account => account.Exists))
         {
            return new UserAccount(AccountExist.OnAllCameras, hasPassword, canUsePtz);
         }

         if (accounts.All(account => !account.Exists))
         {
            return new UserAccount(AccountExist.OnNoCameras, hasPassword, canUsePtz);
         }

         return new UserAccount(AccountExist.OnSomeCameras, hasPassword, canUsePtz);         
      }
   }
}
