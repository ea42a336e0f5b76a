using System.Collections.Generic;
using System.Linq;
using Axis.Vapix.Disks;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Devices.CollectionChanges.Private;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.Private.Configuration;
using CameraCompanion.Devices.Storage.Private.Configuration.SDCard;
using CameraCompanion.Devices.Storage.SDCard.Private;
using CameraCompanion.Settings;
using CameraCompanion.Sites.Access;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Sites.Access.User.Private.CameraUsers.Private;
using CameraCompanion.Sites.Private;
using Common.Settings;
using Xunit;

namespace ObbeVia.Tests
{
    /// <summary>Storage dialog: the SD card panel, where cameras are moved between cards.</summary>
    public class StorageDialogTests
    {
        private class Store : ISettingsService
        {
            private readonly Dictionary<object, object> values = new Dictionary<object, object>();
            public T ReadSetting<T>(IReadSetting<T> setting, T defaultValue) => values.TryGetValue(setting, out var v) ? (T)v : defaultValue;
            public void WriteSetting<T>(IReadSetting<T> setting, T value) => values[setting] = value;
        }

        /// <summary>The program's camera service on a logged-in site with three views of one simulated camera.</summary>
        private static CameraService Site()
        {
            var store = new Store();
            T In<T>(T setting) where T : ISetting { setting.SetSettingsService(store); return setting; }
            var passwords = new PasswordService(In(new SitePassword()), new StringProtector());
            var users = new CurrentUserService(In(new CameraAdminUserName()), In(new CameraOperatorUserName()), In(new CameraViewerUserName()));
            var session = new SiteSession(passwords, users, new Common.Mediating.Private.Mediator());
            session.StartSession(UserAccessLevel.Administrator, "pass", false);
            var list = new CameraListSettingService(In(new CameraList()), new CamerasPerSiteLimitService(In(new CameraLimit())));
            var cameras = new CameraService(list, new CameraListComposer(null, new NetworkCredentialsService(users, passwords), null),
                                            Enumerable.Empty<ICameraSettingHandler>(), session, new DeviceCollectionChangeMediator());
            cameras.AddRange(Enumerable.Range(0, 3).Select(i => new StoredCamera(CameraId.NewId(), "View " + i, "127.0.0.13", 80, null, "ACCC8E000013", (uint)i)));
            return cameras;
        }

        private static StorageConfiguration Card(string id) => new StorageConfiguration(new Disk(id, id, 1000, 1000, 0, 0, CleanupPolicy.None, DiskStatus.Mounted,
            false, false, false, DiskFileSystem.Ext4, "SD_DISK", default(RequiredFileSystem), false, true), false);

        /// <summary>The SD card panel as the storage dialog creates it for a camera with two cards.</summary>
        private static SDCardStorageControlViewModel Panel(CameraService cameras)
        {
            var associations = new CameraToDiskAssociationsManager();
            var configurations = new Dictionary<StorageConfiguration, IList<Camera>> { [Card("SD_DISK")] = new List<Camera>(), [Card("SD_DISK2")] = new List<Camera>() };
            var parameters = new StorageControlParameters(cameras.Cameras.First(), null, () => { }, configurations, () => { }, () => 30);
            var cards = new SdCardControlViewModelFactory(cameras, p => new SDCardControlViewModel(p, associations));
            return new SDCardStorageControlViewModel(parameters, cameras, null, associations, new SDCardAssignmentService(null, null), null, cards,
                                                     null, null, null, null, null, null, null);
        }

        private static int[] CamerasPerCard(ISDCardStorageControlViewModel panel) => panel.GetSDCardStorageConfigurations().Values.Select(ids => ids.Count).ToArray();

        /// <summary>
        /// Three views are spread over two cards (at most two a card); dropping a view on the other
        /// card's free slot moves it there, and the card slots follow.
        /// </summary>
        [Fact]
        public void SdCardPanel_DroppingACameraOnTheOtherCard_MovesItThere()
        {
            var panel = Panel(Site());
            Assert.Equal(new[] { 2, 1 }, CamerasPerCard(panel));

            var moved = panel.SDCardControlViewModels[0].SDCardSlots.OfType<SDCardCameraViewModel>().First();
            panel.SDCardControlViewModels[1].SDCardSlots.OfType<EmptySDCardSlotViewModel>().Single().AssociateCamera(moved.CameraId);

            Assert.Equal(new[] { 1, 2 }, CamerasPerCard(panel));
            Assert.Contains(panel.SDCardControlViewModels[1].SDCardSlots.OfType<SDCardCameraViewModel>(), slot => slot.CameraId == moved.CameraId);
            Assert.True(panel.IsConfigurationOk);
        }

        /// <summary>Dropping a view on a view of the other card swaps the two.</summary>
        [Fact]
        public void SdCardPanel_DroppingACameraOnACameraOfTheOtherCard_SwapsThem()
        {
            var panel = Panel(Site());
            var first = panel.SDCardControlViewModels[0].SDCardSlots.OfType<SDCardCameraViewModel>().First();
            var other = panel.SDCardControlViewModels[1].SDCardSlots.OfType<SDCardCameraViewModel>().Single();

            other.AssociateCamera(first.CameraId);

            Assert.Equal(new[] { 2, 1 }, CamerasPerCard(panel));
            Assert.Contains(panel.SDCardControlViewModels[1].SDCardSlots.OfType<SDCardCameraViewModel>(), slot => slot.CameraId == first.CameraId);
        }
    }
}
