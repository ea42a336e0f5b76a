/*
 * Changes the application-wide password across connected cameras and NVRs. ChangePasswordAsync
 * runs the device change on each distinct camera device concurrently and copies each device's
 * result to every camera on it, telling cameraService the new password per camera. If every camera
 * failed, the cameras are re-notified with their own credentials' password. Otherwise, SD card
 * encryption passwords on succeeded devices and the NVR password are changed together, and only
 * then is the stored password replaced and PasswordChanged raised. With nothing connected, only
 * the stored password changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Storage.SDCard;
using Common.Extensions;

namespace CameraCompanion.Sites.Access.Password.Private
{
    internal class ChangePasswordService : IChangePasswordService
    {
        private readonly IPasswordService passwordService;
        private readonly IChangePasswordHandler changePasswordHandler;
        private readonly ISDCardEncryptionPasswordChanger sdCardEncryptionPasswordChanger;
        private readonly IDeviceFactory deviceFactory;
        private readonly INvrPasswordChanger nvrPasswordChanger;
        private readonly ICameraService cameraService;
        private readonly INvrService nvrService;

        public ChangePasswordService(ICameraService cameraService, INvrService nvrService, IPasswordService passwordService, 
            IChangePasswordHandler changePasswordHandler, ISDCardEncryptionPasswordChanger sdCardEncryptionPasswordChanger,
            IDeviceFactory deviceFactory, INvrPasswordChanger nvrPasswordChanger  )
        {
            this.cameraService = cameraService;
            this.nvrService = nvrService;
            this.passwordService = passwordService;
            this.changePasswordHandler = changePasswordHandler;
            this.sdCardEncryptionPasswordChanger = sdCardEncryptionPasswordChanger;
            this.deviceFactory = deviceFactory;
            this.nvrPasswordChanger = nvrPasswordChanger;
        }

        public event EventHandler<PasswordChangedEventArgs> PasswordChanged;

        public bool IsPasswordProtected
        {
            get
            {
                // True only for a non-empty password other than the default; Password is read
                // twice, decrypting twice when saving is on.
                return passwordService.Password != DefaultCredentials.DefaultAxisPassword && !string.IsNullOrEmpty(passwordService.Password);
            }
        }

        public async Task<IList<ChangePasswordResult>> ChangePasswordAsync(string newPassword)
        {
            var cameras = cameraService.Cameras;
            var nvrs = nvrService.Devices;
            // Distinct means a device hosting several cameras is changed once; Device equality
            // decides what counts as the same device.
            var cameraDevices = cameras.Select(c => c.Device).Distinct().ToReadOnlyList();

            if (!cameras.Any() && !nvrs.Any())
            {
                Log.Info("No cameras or NVRs connected, only changing in-memory password.");
                SetMemoryPersistedPassword(newPassword);
                return new List<ChangePasswordResult>();
            }

            var deviceResult = await ChangePasswordOnCamerasAsync(newPassword, cameraDevices);

            // The cameras.Any() guard matters: with only NVRs, deviceResult is empty and All
            // returns true, so without it an NVR-only setup would roll back instead of completing.
            if (cameras.Any() && HasAllCamerasFailed(deviceResult))
            {
                RollbackAdminPassword(cameras);
            }
            else
            {
                await CompletePasswordChangeAsync(newPassword, deviceResult);
            }

            return deviceResult;
        }

        private async Task CompletePasswordChangeAsync(string newPassword, IEnumerable<ChangePasswordResult> deviceResult)
        {
            var succeededDevices = deviceResult.Where(r => r.ResultType == ChangePasswordResultType.Ok).Select(r => r.Camera.Device);
            // Read before SetMemoryPersistedPassword replaces it, because the SD card and NVR
            // changers both need the old password.
            string oldPassword = passwordService.Password;

            // If either task throws, WhenAll rethrows and SetMemoryPersistedPassword is skipped,
            // so the stored password stays old although the cameras already have the new one.
            await Task.WhenAll(new List<Task>
            {
                ChangeSdCardEncryptionPasswordAsync(oldPassword, newPassword, succeededDevices),
                nvrPasswordChanger.ChangePasswordAsync(oldPassword, newPassword)
            });

            SetMemoryPersistedPassword(newPassword);
        }

        /// <summary>
        /// For example, [Ok, CameraError] gives false, while [NoContact, InvalidCredentials] gives
        /// true, as does an empty list.
        /// </summary>
        private static bool HasAllCamerasFailed(IEnumerable<ChangePasswordResult> deviceResult)
        {
            return deviceResult.All(result => result.ResultType != ChangePasswordResultType.Ok);
        }

        private async Task<IList<ChangePasswordResult>> ChangePasswordOnCamerasAsync(string newPassword, IReadOnlyCollection<Device> cameraDevices)
        {
            var changeTasks = new List<Task<IReadOnlyList<ChangePasswordResult>>>();

            foreach (var device in cameraDevices)
            {
                changeTasks.Add(ChangeDevicePasswordAsync(device, newPassword));
            }

            // Flattens the per-device lists into one list, grouped by device in the order of
            // cameraDevices.
            return (await Task.WhenAll(changeTasks)).SelectMany(r => r).ToList();
        }

        private async Task ChangeSdCardEncryptionPasswordAsync(string oldPassword, string newPassword, IEnumerable<Device> devices)
        {
            var changeTasks = new List<Task>();
            foreach (var device in devices)
            {
                // A new Device is built with the same user name and the new password, so the SD
                // card call uses the password just set.
                var credentials = new NetworkCredential(device.Credentials.UserName, newPassword);
                var newDevice = deviceFactory.Create(device.SerialNumber, credentials);
 
                changeTasks.Add(sdCardEncryptionPasswordChanger.ChangePasswordAsync(newDevice, oldPassword, newPassword));
            }

            await Task.WhenAll(changeTasks);
        }

        private void OnPasswordChanged(PasswordChangedEventArgs e)
        {
            // Copying the handler to a local keeps it from becoming null between the check and the
            // call.
            var pc = PasswordChanged;
            if (pc != null)
            {
                pc(this, e);
            }
        }

        private async Task<IReadOnlyList<ChangePasswordResult>> ChangeDevicePasswordAsync(Device device, string newPassword)
        {
            ChangePasswordResultType resultType = await changePasswordHandler.ChangePasswordAsync(device, newPassword);
            var results = new List<ChangePasswordResult>();

            // Every camera on the device gets the same result type and is notified of the new
            // password whatever that result is.
            foreach (var camera in cameraService.GetCamerasForDevice(device.SerialNumber))
            {
                cameraService.NotifyPasswordChanged(camera.Id, newPassword);
                results.Add(new ChangePasswordResult(camera, resultType));
            }

            return results;
        }

        private void RollbackAdminPassword(IReadOnlyCollection<Camera> cameras)
        {
            foreach (var camera in cameras)
            {
                // Notifies each camera with the password its own Credentials hold.
                cameraService.NotifyPasswordChanged(camera.Id, camera.Credentials.Password);
            }
        }

        private void SetMemoryPersistedPassword(string newPassword)
        {
            // Keeps the user's current choice of whether the password is saved.
            passwordService.SetPassword(newPassword, passwordService.SavePassword);
            OnPasswordChanged(new PasswordChangedEventArgs(newPassword == DefaultCredentials.DefaultAxisPassword, newPassword));
        }
    }
}
