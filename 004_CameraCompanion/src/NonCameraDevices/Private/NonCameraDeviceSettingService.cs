/*
 * Keeps the persisted list of non-camera devices in a settings value and publishes
 * device-collection changes for it. Every read and write of the list happens under one lock.
 * Notifications go out after the lock is released, and only while the site session is logged in.
 * Synchronize merges an internet site's devices into the list, then returns the whole stored list
 * as fresh NonCameraDevice objects.
 */
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using CameraCompanion.Devices.CollectionChanges;
using CameraCompanion.Settings.Models;
using CameraCompanion.Sites;
using CameraCompanion.Sites.InternetSites;
using Common.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.NonCameraDevices.Private
{
    [SingleInstance]
    internal class NonCameraDeviceSettingService : INonCameraDeviceSettingService
    {
        private readonly INonCameraDeviceListSetting nonCameraDeviceListSetting;
        private readonly IDeviceCollectionChangePublisher deviceCollectionChangePublisher;
        private readonly ISiteSession siteSession;

        /// <summary>
        /// Guards each access to nonCameraDeviceListSetting.Value, so the read, merge and write in
        /// AddOrUpdate cannot interleave with another call.
        /// </summary>
        private readonly object syncObject = new object();

        public NonCameraDeviceSettingService(
            INonCameraDeviceListSetting nonCameraDeviceListSetting,
            IDeviceCollectionChangePublisher deviceCollectionChangePublisher,
            ISiteSession siteSession)
        {
            this.nonCameraDeviceListSetting = nonCameraDeviceListSetting;
            this.deviceCollectionChangePublisher = deviceCollectionChangePublisher;
            this.siteSession = siteSession;
        }
        public IEnumerable<NonCameraDevice> Synchronize(InternetSite internetSite)
        {
            internetSite.RequiresNotNull(nameof(internetSite));

            AddOrUpdate(internetSite.NonCameraDevices);
            return GetDevices();
        }

        public IEnumerable<NonCameraDevice> GetDevices()
        {
            lock (syncObject)
            {
                // ToList runs inside the lock, so callers get a snapshot rather than a query that
                // would read the setting later.
                return nonCameraDeviceListSetting.Value.List
                    .Select(n => new NonCameraDevice(n))
                    .ToList();
            }
        }

        public bool TryGetDevice(string serial, out NonCameraDevice device)
        {
            serial.RequiresNotNull(nameof(serial));

            lock (syncObject)
            {
                // SingleOrDefault throws InvalidOperationException if more than one stored entry
                // has this serial number.
                var deviceSetting = nonCameraDeviceListSetting.Value.List.SingleOrDefault(d => d.SerialNumber == serial);
                if (deviceSetting == null)
                {
                    device = null;
                    return false;
                }

                device = new NonCameraDevice(deviceSetting);
                return true;
            }
        }

        public void AddOrUpdate(IEnumerable<NonCameraDevice> devices)
        {
            IEnumerable<NonCameraDevice> newDevices;
            lock (syncObject)
            {
                // A device counts as new when its serial is not already stored; DistinctBy
                // collapses a serial repeated in the input into one entry.
                newDevices = devices
                    .DistinctBy(n => n.SerialNumber)
                    .Where(
                        device => !nonCameraDeviceListSetting.Value.List
                        .Contains(n => device.SerialNumber == n.SerialNumber))
                    .ToList();

                // The incoming devices come first in the Union, ahead of the stored ones; which
                // entries collapse as duplicates depends on NonCameraDeviceSerializable's
                // equality.
                nonCameraDeviceListSetting.Value = new global::Common.Settings.SerializableList<NonCameraDeviceSerializable>(
                    devices.Select(n => new NonCameraDeviceSerializable(n)).Union(nonCameraDeviceListSetting.Value.List));
            }

            // New serials get Adding and then Added, and every other input device gets Updated;
            // the refresher's filter later calls TryGetDevice, which takes this same lock.
            Notify(newDevices, DeviceCollectionChangeAction.Adding);
            Notify(newDevices, DeviceCollectionChangeAction.Added);
            Notify(devices.Except(newDevices), DeviceCollectionChangeAction.Updated);
        }

        private void Notify(IEnumerable<NonCameraDevice> devices, DeviceCollectionChangeAction action)
        {
            // When the session is logged out, the setting still changes but nothing is published.
            if (siteSession.IsLoggedIn)
            {
                foreach (var device in devices)
                {
                    deviceCollectionChangePublisher.Notify(device.SerialNumber, action);
                }
            }
        }
    }
}
