using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Threading;
using Axis.UI.Mvvm;
using Axis.Vapix.Param;
using Axis.Vapix.Simulation;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ImageSettings.Private;
using CameraCompanion.Cameras.ImageSettings.Private.Controls;
using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo;
using CameraCompanion.Cameras.ImageSettings.Private.GroupInfo.Private;
using CameraCompanion.Cameras.ImageSettings.Private.Groups.Exposure;
using CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask.Setting;
using CameraCompanion.Cameras.ImageSettings.Private.Translation;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Common.Delay.Private;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Configuration.Private;
using CameraCompanion.Devices;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.DeviceConnection.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.SecurityMode;
using CameraCompanion.Settings;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.Private;
using CameraCompanion.Wrappers.Vapix.Param;
using Common.Mediating.Private;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    public class CamerasImageSettingsTests
    {
        private const string Serial = "ACCC8E000011";
        private const string ExposureValue = "ImageSource.I0.Sensor.ExposureValue";

        /// <summary>The exposure tab of the image settings dialog for the simulated camera (selected), as the open command builds it.</summary>
        private static async Task<(ExposureControlViewModel, SimulatedDevice, Errors, ImageSettingsApplier<IParamClientWrapper>)> OpenExposureTab()
        {
            SimulatedDevices.Reset();
            var simulated = SimulatedDevices.TryFindBySerialNumber(Serial);
            simulated.SetParameter(ExposureValue, "50");
            simulated.ParameterOptions[ExposureValue] = "0..100";

            var store = new Store();
            T In<T>(T setting) where T : ISetting { setting.SetSettingsService(store); return setting; }
            var changes = new DeviceCollectionChangeMediator();
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var admin = In(new CameraAdminUserName());
            store.WriteSetting(admin, "root");
            var users = new CurrentUserService(admin, In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, new Mediator());
            session.StartSession(UserAccessLevel.Administrator, "pass", false);
            var list = new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit())));
            list.AddRange(new[] { new StoredCamera(CameraId.NewId(), "Entrance", "127.0.0.11", 80, null, Serial, 0) });
            var cameras = new CameraService(list, new CameraListComposer(null, new NetworkCredentialsService(users, passwords), null),
                                            Enumerable.Empty<ICameraSettingHandler>(), session, changes);
            var camera = cameras.Cameras.Single();
            var selection = new CameraSelectionService(new DeviceSelectionMediator(), cameras);
            selection.SelectCamera(camera.Id);

            var connections = new DeviceConnectionInfoCache();
            connections.AddOrUpdate(new DeviceConnectionInfo(Serial, "127.0.0.11", new SecurityModeInfo(80, 443, SecurityModePolicies.Http)));
            var converter = new ToVapixDeviceConverter(new Lazy<IConnectionInfoProvider>(() => new ConnectionInfoProvider(connections, new DeviceConnectionInfoConverter(null, null, null))), null, In(new UseHttp()));
            var paramClient = new ParamClientWrapper(new ParamClient(), converter);
            var tree = await new ImageSettingsParamterTreeRetriever(new IImageSettingsParameterPaths[] { new ExposureParameterPaths() },
                                                                    paramClient, new NoProgressDialog()).RetrieveAsync(camera, 0);

            var errors = new Errors();
            var applier = new ImageSettingsApplier<IParamClientWrapper>(selection, paramClient, cameras, new Common.SystemServices.TimeSource(), new DelayService());
            var handler = new ParamImageSettingsChangedHandler(applier, errors, new Mediator());
            var settings = new ImageSettingViewModelProvider(p => new BoolImageSettingViewModel(p), p => new StringImageSettingViewModel(p),
                p => new EnumImageSettingViewModel(p, new EnumTranslator(new IEnumTranslations[0])), p => new IntegerImageSettingViewModel(p),
                p => new MaskImageSettingViewModel(p));
            var parameters = new ImageSettingsGroupParameters(new DeviceInfo("M3106", false, false, 1, "7A1", ProductType.Camera), (ImageIndex)0,
                                                              (ImageSourceIndex)0, tree, new GroupInfoCache(new IGroupInfo[0]));
            // The dialog view model (WPF window state) does not load under Mono: its exposure tab is built as it builds it.
            var exposure = new ExposureControlViewModel(parameters, new ExposureSettingsParser(new ImageSettingsParser(), new ExposureParameterPaths()),
                                                        new ExposureSettingsViewModelsProvider(handler, settings));
            return (exposure, simulated, errors, applier);
        }

        [Fact]
        public async Task ImageSettings_ExposureLevelChanged_ReachesTheCamera()
        {
            var (exposure, simulated, errors, applier) = await OpenExposureTab();
            Assert.Equal(50, exposure.ExposureLevel.Value);

            exposure.ExposureLevel.Value = 70;
            await applier.WaitForSettingsToBeAppliedAsync();

            Assert.Equal("70", simulated.GetParameter(ExposureValue));
            Assert.Equal(0, errors.Count);
        }

        [Fact]
        public async Task ImageSettings_CameraRefusesTheFirstChange_ValueIsPutBackAndTheErrorShown()
        {
            var (exposure, simulated, errors, applier) = await OpenExposureTab();
            simulated.FindUser("root").Password = "changed elsewhere";

            exposure.ExposureLevel.Value = 70;
            await applier.WaitForSettingsToBeAppliedAsync();

            Assert.Equal(50, exposure.ExposureLevel.Value);
            Assert.Equal("50", simulated.GetParameter(ExposureValue));
            Assert.Equal(1, errors.Count);
        }

        /// <summary>Counts the error boxes the dialog would show.</summary>
        private sealed class Errors : IImageSettingsErrorHandler
        {
            public int Count { get; private set; }

            public void NotifyError() => Count++;
        }

        /// <summary>Runs the task without a progress window.</summary>
        private sealed class NoProgressDialog : IProgressService
        {
            public Task<T> ShowProgressDialogAsync<T>(IViewModelBase host, Task<T> task, string title, string description, string errorMessage = null, Func<T, bool> isResultSuccess = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null) => task;
            public Task<T> ShowProgressDialogAsync<T>(Task<T> task, string title, string description, string errorMessage = null, Func<T, bool> isResultSuccess = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null) => task;
            public Task ShowProgressDialogAsync(IViewModelBase host, Task task, string title, string description, string errorMessage = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null) => task;
            public Task ShowProgressDialogAsync(Task task, string title, string description, string errorMessage = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null) => task;
            public void ShowProgressDialog(IViewModelBase host, Task task, string title, string description, string errorMessage = null) { }
        }

        private sealed class UseHttp : ApplicationSetting<bool>, IUseHttpSetting
        {
            public UseHttp() : base(false)
            {
            }
        }

        private sealed class Store : ISettingsService
        {
            private readonly Dictionary<object, object> values = new Dictionary<object, object>();
            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;
            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }
    }
}
