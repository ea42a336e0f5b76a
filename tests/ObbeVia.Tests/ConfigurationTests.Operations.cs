using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ErrorStatus;
using CameraCompanion.Cameras.ErrorStatus.Private;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Cameras.Status.Private;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Configuration.Operations.Private;
using CameraCompanion.Configuration.Private;
using CameraCompanion.Configuration.Validators.Private;
using CameraCompanion.Configuration.Validators.Private.Notification;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.Settings;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.Private;
using Xunit;

namespace ObbeVia.Tests
{
    public class ConfigurationOperationsTests
    {
        private const string Door = "ACCC8E000011";

        /// <summary>The program's configuration service on a logged-in site holding one camera of the simulated devices.</summary>
        private static (ConfigurationService, ConfigurationStatusService, CameraErrorService, Camera, CameraListSettingService) Configuration()
        {
            var store = new Store();
            T In<T>(T setting) where T : Common.Settings.ISetting { setting.SetSettingsService(store); return setting; }
            var changes = new DeviceCollectionChangeMediator();
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var admin = In(new CameraAdminUserName());
            store.WriteSetting(admin, "root"); // the simulated cameras' administrator
            var users = new CurrentUserService(admin, In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, new Common.Mediating.Private.Mediator());
            session.StartSession(UserAccessLevel.Administrator, "pass", false);
            var list = new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit())));
            list.AddRange(new[] { new StoredCamera(CameraId.NewId(), "Door", "127.0.0.11", 80, null, Door, 0) });
            var cameras = new CameraService(list, new CameraListComposer(null, new NetworkCredentialsService(users, passwords), null),
                                            Enumerable.Empty<ICameraSettingHandler>(), session, changes);
            var errors = new CameraErrorService(null);
            var status = new ConfigurationStatusService(errors, cameras, changes);
            var validator = new ValidatorService(Enumerable.Empty<IConfigurationValidatorPlugin>(), cameras, errors, status,
                                                 new ValidationRequestedMediator(status), null);
            var recorders = new NonCameraDeviceSettingService(In(new NonCameraDeviceList()), changes, session);
            var service = new ConfigurationService(status, errors, new ConfigurationLocker<string>(), cameras, changes, changes, null, null,
                                                   validator, changes, changes, recorders, null, null);
            return (service, status, errors, cameras.Cameras.Single(), list);
        }

        private static ICameraOperation SetParameter(string address, string name, string value) => new CameraOperation(camera =>
            new ParamClient().SetParametersAsync(new VapixDevice(address, 80, camera.Credentials), UserGroup.Admin,
                                                 new NameValueCollection { { name, value } }, CancellationToken.None));

        [Fact]
        public async Task ConfigureCamera_RunsTheOperationsInOrderOnTheCameraAndEndsValidated()
        {
            SimulatedDevices.Reset();
            var (service, status, _, camera, _) = Configuration();
            var seen = new List<int>();
            status.ConfigurationStatusChanged(camera.Id).Subscribe(n => seen.Add(n.ConfigurationOperations.Count()));

            Assert.True(await service.ConfigureCameraAsync(camera, _ => throw new InvalidOperationException("no error expected"),
                                                           SetParameter("127.0.0.11", "Image.I0.Appearance.Rotation", "180"),
                                                           SetParameter("127.0.0.11", "Image.I0.Appearance.Rotation", "90")));

            var value = await new ParamClient().GetParametersAsync(new VapixDevice("127.0.0.11", 80, new NetworkCredential("root", "pass")), UserGroup.Admin,
                                                                   new[] { "Image.I0.Appearance.Rotation" }, CancellationToken.None);
            Assert.Equal("90", value["Image.I0.Appearance.Rotation"]);
            // Two progress steps were published, then validation left the camera with no pending operations.
            Assert.Contains(2, seen);
            Assert.Empty(status.TryGetCurrentStatus(camera.Id).ConfigurationOperations);
        }

        [Fact]
        public async Task ConfigureCamera_DeviceOutOfReach_StopsReportsNoContactAndCallsTheErrorAction()
        {
            SimulatedDevices.Reset();
            var (service, _, errors, camera, _) = Configuration();
            var reported = new List<ICameraError>();
            errors.CameraError.Subscribe(reported.Add);
            IEnumerable<Camera> failed = null;
            var later = false;

            Assert.False(await service.ConfigureCameraAsync(camera, cams => failed = cams,
                                                            SetParameter("127.0.0.50", "Image.I0.Appearance.Rotation", "180"),
                                                            new CameraOperation(_ => Task.FromResult(later = true))));

            Assert.False(later);
            Assert.Equal(camera.Id, Assert.Single(failed).Id);
            Assert.IsType<NoContactError>(Assert.Single(reported));
        }

        [Fact]
        public async Task ConfigureCamera_CameraRemovedFromTheSite_RunsNothing()
        {
            var (service, _, _, camera, list) = Configuration();
            Assert.True(list.RemoveCamera(camera.Id));
            var ran = false;

            Assert.False(await service.ConfigureCameraAsync(camera, _ => { }, new CameraOperation(_ => Task.FromResult(ran = true))));
            Assert.False(ran);
        }

        private class Store : Common.Settings.ISettingsService
        {
            private readonly Dictionary<object, object> values = new Dictionary<object, object>();
            public T ReadSetting<T>(Common.Settings.IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;
            public void WriteSetting<T>(Common.Settings.IReadSetting<T> setting, T value) => values[setting] = value;
        }
    }
}
